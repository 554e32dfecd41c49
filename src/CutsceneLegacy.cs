using System;
using UnityEngine;

public class CutsceneLegacy : MonoBehaviour
{
    public static bool isRunning;

    public bool movePlayerBeforeStarting;

    public void StartCutscene()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }
}

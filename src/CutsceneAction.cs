using System;
using UnityEngine;

/// <summary>
/// One step of a legacy cutscene.
/// </summary>
public abstract class CutsceneAction : MonoBehaviour
{
    public abstract void StartAction();

    protected void StartTimers()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }

    protected void Complete()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }
}

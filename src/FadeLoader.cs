using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen fade under the main camera for scene transitions.
/// </summary>
public class FadeLoader : MonoBehaviour
{
    public static FadeLoader fl;

    public Image fader;

    public bool Fading { get; private set; }

    public void StartPreload(SceneReference scene)
    {
        throw new NotImplementedException("Level flow and save slots");
    }

    public void FadeForLevelTransition(bool fadeOut, string scene, bool flag = false, Action onDone = null)
    {
        throw new NotImplementedException("Level flow and save slots");
    }

    public void FadeForRestart()
    {
        throw new NotImplementedException("Level flow and save slots");
    }

    public void FadeForAnyAction(EventHandler<EventArgs> action)
    {
        throw new NotImplementedException("Level flow and save slots");
    }
}

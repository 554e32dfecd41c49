using UnityEngine;

/// <summary>
/// One step of a legacy cutscene. StartAction begins it with StartTimers and Complete ends it; the
/// CutsceneLegacy above it goes on to the next step once it is no longer running.
/// </summary>
public abstract class CutsceneAction : MonoBehaviour
{
    /// <summary>Between StartTimers and Complete.</summary>
    public bool Running { get; private set; }

    private float startTime;

    public abstract void StartAction();

    protected void StartTimers()
    {
        Running = true;
        startTime = Time.time;
    }

    protected void Complete()
    {
        Running = false;
        Debug.Log("Cutscene action " + name + " done after " + (Time.time - startTime).ToString("0.00") + " s");
    }
}

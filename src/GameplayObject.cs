using UnityEngine;

public abstract class GameplayObject : MonoBehaviour
{
    private static bool realPaused = false;

    // Counts the applied changes of paused; each object handles every change once, not only the
    // first object to reach LateUpdate.
    private static int pauseChanges;

    private int pauseChangesHandled = pauseChanges;

    public static bool paused;

    public static void PauseImmediately()
    {
        // Also sets the real flag, so updates stop from the next callback on and OnPause is never
        // called for this change.
        paused = true;
        realPaused = true;
    }

    protected virtual void OnFixedUpdate()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnLateUpdate()
    {
    }

    protected virtual void OnPause()
    {
    }

    protected virtual void OnUnpause()
    {
    }

    protected void FixedUpdate()
    {
        if (!realPaused)
        {
            OnFixedUpdate();
        }
    }

    protected void Update()
    {
        if (!realPaused)
        {
            OnUpdate();
        }
    }

    protected void LateUpdate()
    {
        if (!realPaused)
        {
            OnLateUpdate();
        }
        // A change to paused is only applied at the end of LateUpdate, so a frame in progress is
        // never cut short. OnPause or OnUnpause runs once on each object for each change.
        if (paused != realPaused)
        {
            realPaused = paused;
            pauseChanges++;
        }
        if (pauseChangesHandled != pauseChanges)
        {
            pauseChangesHandled = pauseChanges;
            if (realPaused)
            {
                OnPause();
            }
            else
            {
                OnUnpause();
            }
        }
    }
}

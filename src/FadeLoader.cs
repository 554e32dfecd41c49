using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Full-screen fade under the main camera for scene transitions. A level starts black and fades in;
/// a transition fades out, then changes the scene (or runs its action and fades back in).
/// </summary>
public class FadeLoader : MonoBehaviour
{
    public static FadeLoader fl;

    public Image fader;

    /// <summary>
    /// A fade out is running or has finished; callers start no second transition meanwhile.
    /// </summary>
    public bool Fading { get; private set; }

    private const float FadeSeconds = 0.5f;
    private float alpha = 1;
    private float direction = -1;
    private Action whenBlack;

    void Awake()
    {
        fl = this;
    }

    void Update()
    {
        if (direction == 0)
        {
            return;
        }
        alpha = Mathf.Clamp01(alpha + direction * Time.unscaledDeltaTime / FadeSeconds);
        if (fader != null)
        {
            fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, alpha);
        }
        if (direction < 0 && alpha <= 0)
        {
            direction = 0;
        }
        else if (direction > 0 && alpha >= 1)
        {
            direction = 0;
            Action action = whenBlack;
            whenBlack = null;
            action();
        }
    }

    private void FadeOut(Action action, bool instant = false)
    {
        Fading = true;
        direction = 1;
        whenBlack = action;
        if (instant)
        {
            alpha = 1;
        }
    }

    public void StartPreload(SceneReference scene)
    {
        SceneChanger.Instance.PreloadScene(scene.Name);
    }

    /// <summary>
    /// Fades out (at once when instant; not at all without fadeOut) and changes to the scene.
    /// </summary>
    public void FadeForLevelTransition(bool fadeOut, string scene, bool instant = false, Action onDone = null)
    {
        Action change = () =>
        {
            SceneChanger.Instance.ChangeScene(scene);
            onDone?.Invoke();
        };
        if (fadeOut)
        {
            FadeOut(change, instant);
        }
        else
        {
            Fading = true;
            change();
        }
    }

    public void FadeForRestart()
    {
        FadeOut(() => SceneChanger.Instance.ChangeScene(SceneManager.GetActiveScene().name));
    }

    public void FadeForAnyAction(EventHandler<EventArgs> action)
    {
        FadeOut(() =>
        {
            action(this, EventArgs.Empty);
            Fading = false;
            direction = -1;
        });
    }
}

/*
 * Runs the title screen. Update waits for input and starts a level through FadeLoader. A held
 * combination (SFCodePartial, then SFCode or the D-pad) cycles or picks which level to start.
 * FixedUpdate counts idle steps: after 600 it fades in the video and fades out the music, and when
 * the video finishes it fades back. Update resets the shared idle counter on key presses. The
 * loading flag hands music volume over to the fader panel.
 */
using RenderHeads.Media.AVProVideo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DemoInput : MonoBehaviour
{
    /// <summary>
    /// Counted in FixedUpdate steps, not seconds.
    /// </summary>
    const int idlePlayVid = 600;

    public bool loadAsync;
    public List<SceneReference> nextLevels;
    /// <summary>
    /// Set in Start, so other code can read the list without a reference to this component.
    /// </summary>
    public static List<SceneReference> nextLevelsPublic;
    public AudioSource menuMusic;

    bool loading, asyncLoading;
    /// <summary>
    /// Index into nextLevels of the level that any key starts.
    /// </summary>
    int levelSkip;

    MediaPlayer vid;
    DisplayIMGUI img;

    int idle;

    List<int> pressed = new List<int>();

    /// <summary>
    /// Returns true once, on the first call after a button seen held is let go, so it must be
    /// polled while the button is held.
    /// </summary>
    bool IsButtonReleased(int button)
    {
        if (Input.GetButton("Button" + button))
        {
            // Added once while held, so the release is reported once.
            if (!pressed.Contains(button)) pressed.Add(button);
        }
        else if (pressed.Contains(button))
        {
            pressed.Remove(button);
            return true;
        }
        return false;
    }

    private void Start()
    {
        DDObjectChecker.CheckDDOL();
        // A level's start and every unpause turn the event system off; the title needs it on.
        MenuInputModuleUpdater.Enabled = true;
        EventSystem.current.UpdateModules();
        LevelManager.LoadManagement();
        nextLevelsPublic = nextLevels;

        vid = GetComponentInChildren<MediaPlayer>();
        img = GetComponentInChildren<DisplayIMGUI>();

        // If the file fails to open, vid is cleared, and the idle video logic in Update and
        // FixedUpdate is skipped.
        if (vid != null)
        {
            if (!vid.OpenVideoFromFile(vid.m_VideoLocation, vid.m_VideoPath, true))
            {
                vid = null;
                Debug.Log("Video not found.");
            }
            else
            {
                // The video starts hidden and silent; FixedUpdate decides when it plays.
                vid.m_AutoStart = false;
                img._color = new Color(1, 1, 1, 0);
                vid.m_Volume = 0;
            }

        }
    }

    void Update()
    {
        // The management camera is hidden every frame while this screen runs.
        if (ManagementCamera.cam != null)
        {
            ManagementCamera.cam.gameObject.SetActive(false);
        }

        // Preloads the first listed level once, only when async loading is on and a FadeLoader
        // exists.
        if (FadeLoader.fl && loadAsync && !asyncLoading)
        {
            FadeLoader.fl.StartPreload(nextLevels[0]);
            asyncLoading = true;
        }

        if (loading)
        {
            // Music fades opposite to the fader panel's opacity: alpha 0.25 gives volume 0.75.
            menuMusic.volume = 1 - GameObject.Find("Canvas").transform.Find("FaderPanel").GetComponent<Image>().color.a;
        }
        else
        {

            string nextLevel = string.Empty;

            // A press while the video shows (idle past 600) only resets idle and returns, so it
            // dismisses the video without starting a level.
            if (Input.anyKeyDown && vid != null)
            {
                if (idle > idlePlayVid)
                {
                    idle = 0;
                    return;
                }
                else
                {
                    idle = 0;
                }
            }

            bool goAhead = false;
            // Inside this branch a plain key press does not start the default level.
            if (SFCodePartial()) {
                if (SFCode())
                {
                    // The full combo cycles the level; with 3 levels, 2 becomes 0.
                    levelSkip = (levelSkip + 1) % nextLevels.Count;
                }else if(GamepadManager.GetBool(GPAxis.LSy, false)){
                    // The left stick pushed negative on y arms direct D-pad selection.
                    goAhead = true;
                }
                if (goAhead)
                {
                    // Positive Dx, positive Dy and negative Dx pick levels 0, 1 and 2, so
                    // nextLevels needs at least three entries; a later match overrides an earlier
                    // one.
                    if (GamepadManager.GetBool(GPAxis.Dx, true))
                    {
                        levelSkip = 0;
                        nextLevel = nextLevels[levelSkip];
                    }
                    if (GamepadManager.GetBool(GPAxis.Dy, true))
                    {
                        levelSkip = 1;
                        nextLevel = nextLevels[levelSkip];
                    }
                    if(GamepadManager.GetBool(GPAxis.Dx, false)){
                        levelSkip = 2;
                        nextLevel = nextLevels[levelSkip];
                    }
                }
            } else if (Input.anyKeyDown)
            {
                nextLevel = nextLevels[levelSkip];
            }

            // A transition starts only when a level was chosen and no fade is in progress.
            FadeLoader fl = FindObjectOfType<FadeLoader>();
            if (nextLevel != null && nextLevel != string.Empty && fl.Fading == false)
            {
                loading = true;
                fl.FadeForLevelTransition(true, nextLevel, false);
            }
        }
    }

    void FixedUpdate()
    {
        if (vid != null)
        {
            // Negative idle means the video has just finished and is fading out.
            idle++;
            if (idle < 0)
            {
                // Alpha drops 0.01 per step; the video volume follows alpha and the music takes
                // the rest. At 0, idle resets and the 600-step wait begins again.
                img._color = new Color(1, 1, 1, Mathf.Max(0, img._color.a - 0.01f));
                vid.m_Volume = img._color.a;
                menuMusic.volume = 1 - img._color.a;
                if (img._color.a == 0)
                {
                    idle = 0;
                }
            }
            else if (idle >= idlePlayVid)
            {
                // Alpha rises by 0.01 per step, so fade-in takes 100 fixed steps; the listener is
                // removed before it is added, so it is registered once.
                img._color = new Color(1, 1, 1, Mathf.Min(1, img._color.a + 0.01f));
                vid.m_Volume = img._color.a;
                menuMusic.volume = 1 - img._color.a;
                vid.Play();
                vid.Events.RemoveListener(OnVideoEnd);
                vid.Events.AddListener(OnVideoEnd);
            }
            else if (idle < idlePlayVid)
            {
                // Below the threshold the video stays silent, rewound and transparent, and the
                // music plays at full volume.
                vid.m_Volume = 0;
                vid.Rewind(true);
                img._color = new Color(1, 1, 1, 0);
                menuMusic.volume = 1;
            }
        }
    }

    /// <summary>
    /// -110 gives 110 fade-out steps, which is enough for alpha to fall from 1 to 0 at 0.01 per
    /// step.
    /// </summary>
    void OnVideoEnd(MediaPlayer source, MediaPlayerEvent.EventType type, ErrorCode code)
    {
        if (type == MediaPlayerEvent.EventType.FinishedPlaying)
        {
            source.Events.RemoveListener(OnVideoEnd);
            idle = -110;
        }
    }

    /// <summary>
    /// True on an F9 press, or while LB, RB, LS and RS are all held.
    /// </summary>
    public static bool SFCode()
    {
        if (Input.GetKeyDown(KeyCode.F9))
        {
            return true;
        }
        else
        {
            bool lb = GamepadManager.GetBool(GPButtons.LB);
            bool rb = GamepadManager.GetBool(GPButtons.RB);

            if (lb && rb)
            {
                return GamepadManager.GetBool(GPButtons.LS) && GamepadManager.GetBool(GPButtons.RS) && GamepadManager.GetBool(GPButtons.RB);
            }
        }
        return false;
    }

    /// <summary>
    /// A looser test than SFCode: an F9 press, LB held, or the left stick pushed negative on y.
    /// </summary>
    public static bool SFCodePartial()
    {
        return Input.GetKeyDown(KeyCode.F9) || GamepadManager.GetBool(GPButtons.LB) || GamepadManager.GetBool(GPAxis.LSy, false);
    }
}

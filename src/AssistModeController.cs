using UnityEngine;
using ValviRio.KingsBird.Save;
using ValviRio.KingsBird.UI;

/// <summary>
/// The assist mode as the user settings hold it; an assist applies only while assist mode is on.
/// </summary>
public class AssistModeController
{
    public static AssistModeController Instance { get; } = new AssistModeController();

    private UserSettings.AssistModeSettings Settings
    {
        get
        {
            GameObject canvas = GameObject.Find("DDCanvas");
            PauseMenuSettings settings = canvas != null ? canvas.GetComponentInChildren<PauseMenuSettings>() : null;
            return settings != null ? settings.settings.AssistMode : UserSettings.AssistModeSettings.Default();
        }
    }

    public bool ResumeCheckpoints => AssistOn && Settings.ResumeCheckpoints;

    public bool AssistOn => Settings.AssistOn;
}

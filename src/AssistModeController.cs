using UnityEngine;
using ValviRio.KingsBird.Save;
using ValviRio.KingsBird.UI;

/// <summary>
/// The assist mode as the user settings hold it; an assist applies only while assist mode is on.
/// It sits beside PauseMenuSettings, whose settings it reads and whose assist controls set it.
/// </summary>
public class AssistModeController : MonoBehaviour
{
    public static AssistModeController Instance => DDObjectChecker.CheckDDOL().GetComponentInChildren<AssistModeController>(true);

    private PauseMenuSettings Menu => GetComponent<PauseMenuSettings>();

    private UserSettings.AssistModeSettings Settings => Menu.settings.AssistMode;

    public bool ResumeCheckpoints => AssistOn && Settings.ResumeCheckpoints;

    public bool AssistOn => Settings.AssistOn;

    public void SetAssistOn(bool value) => Menu.settings.AssistMode.AssistOn = value;

    public void SetLimitlessCloak(bool value) => Menu.settings.AssistMode.LimitlessCloak = value;

    public void SetLosslessCloak(bool value) => Menu.settings.AssistMode.LosslessCloak = value;

    public void SetInvulnerable(bool value) => Menu.settings.AssistMode.Invulnerable = value;

    public void SetResumeCheckpoints(bool value) => Menu.settings.AssistMode.ResumeCheckpoints = value;

    public void SetAllowCheckpointSkips(bool value) => Menu.settings.AssistMode.AllowCheckpointSkips = value;

    public void SetGenerousCollisions(bool value) => Menu.settings.AssistMode.GenerousCollisions = value;

    public void SetExtraHits(int value) => Menu.settings.AssistMode.ExtraHits = value;

    public void SetGameSpeed(float value) => Menu.settings.AssistMode.GameSpeed = value;
}

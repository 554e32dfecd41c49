/// <summary>
/// Cutscene step that shows or hides the cached player's sprites by showPlayer, then completes
/// immediately.
/// </summary>
public class TogglePlayerVisibilityAction : CutsceneAction
{
    public bool showPlayer;
    private Player player;

    void Awake()
    {
        player = MasterController.GetPlayer();
    }

    public override void StartAction()
    {
        StartTimers();
        player.TogglePlayerSprites(showPlayer);
        Complete();
    }
}

using UnityEngine;

public class ReplacePlayerWithActorAction : CutsceneAction
{
    public bool showPlayer;
    private Player player;

    private void Awake()
    {
        player = MasterController.GetPlayer();
    }

    public override void StartAction()
    {
        StartTimers();
        SpriteAnimController replacement = player.Refs.replacement;

        // The replacement object and its Animator take the place of the player sprites: they show
        // only while the player is hidden.
        replacement.gameObject.SetActive(!showPlayer);
        replacement.GetComponent<Animator>().enabled = !showPlayer;
        player.TogglePlayerSprites(showPlayer);
        Complete();
    }
}

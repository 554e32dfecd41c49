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

        // The replacement object, its Animator and the player sprites all follow the same
        // showPlayer flag.
        replacement.gameObject.SetActive(showPlayer);
        replacement.GetComponent<Animator>().enabled = showPlayer;
        player.TogglePlayerSprites(showPlayer);
        Complete();
    }
}

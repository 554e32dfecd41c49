/*
 * A cutscene step that teleports the player one unit above the object named "cs_Quill", found in
 * Awake, and then completes immediately.
 */
using UnityEngine;

public class MovePlayerToActorAction : CutsceneAction
{
    private Player player;
    private GameObject actor;

    private void Awake()
    {
        player = MasterController.GetPlayer();
        actor = GameObject.Find("cs_Quill");
    }

    public override void StartAction()
    {
        StartTimers();
        player.Teleport((Coord)(actor.transform.position + Vector3.up));
        Complete();
    }
}

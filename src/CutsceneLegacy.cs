using System.Linq;
using UnityEngine;

/// <summary>
/// A cutscene of the old kind, started by one of its CutsceneTriggers (children). It takes the
/// bird's controls, stands it on the trigger first when movePlayerBeforeStarting, turns it the way
/// the trigger faces, runs its CutsceneActions (children, in order) one a step, each once the one
/// before has completed, and then gives the controls back. A repeatable trigger is reset once the
/// bird has left it; any other fires once.
/// </summary>
public class CutsceneLegacy : MonoBehaviour
{
    public static bool isRunning;

    public bool movePlayerBeforeStarting;

    private CutsceneAction[] actions;

    /// <summary>The next action to start; -1 while the cutscene is not running.</summary>
    private int next = -1;

    public void StartCutscene()
    {
        Player player = MasterController.GetPlayer();
        CutsceneTrigger trigger = GetComponentsInChildren<CutsceneTrigger>().First(x => x.IsTriggered() && x.CollisionCondition(player));
        isRunning = true;
        player.TogglePlayerLock(true);
        if (trigger.MovePlayerBeforeStart())
        {
            player.Teleport(new Coord(trigger.GridHitbox.Center.x, player.Position.y), Coord.Zero);
        }
        player.facingRight = trigger.facingRight;
        actions = GetComponentsInChildren<CutsceneAction>();
        next = 0;
        Debug.Log("Cutscene " + name + " started by " + trigger.name);
    }

    private void FixedUpdate()
    {
        Player player = MasterController.GetPlayer();
        if (next < 0)
        {
            foreach (CutsceneTrigger trigger in GetComponentsInChildren<CutsceneTrigger>())
            {
                if (trigger.repeatable && trigger.IsTriggered() && !trigger.CollisionCondition(player))
                {
                    trigger.ResetTrigger();
                }
            }
            return;
        }
        if (next > 0 && actions[next - 1].Running)
        {
            return;
        }
        if (next < actions.Length)
        {
            actions[next++].StartAction();
            return;
        }
        next = -1;
        isRunning = false;
        player.TogglePlayerLock(false);
        Debug.Log("Cutscene " + name + " ended");
    }
}

using System.Linq;
using UnityEngine;

/// <summary>
/// The door around an EndPoint. Its type follows the level tree; doors between hubs stay locked
/// until the save holds as many completed levels (totems) as the target hub's quota.
/// </summary>
public class EndDoor : MonoBehaviour
{
    public enum DoorType
    {
        Null,
        LevelEntrance,
        LevelExit,
        SubHub,
        HubExit
    }

    public DoorType type;

    public EndPoint EndPoint => GetComponentInChildren<EndPoint>();

    public SceneNode TargetNode => EndPoint != null ? EndPoint.NextLevel : null;

    public bool ExitCondition
    {
        get
        {
            if (type != DoorType.SubHub && type != DoorType.HubExit)
            {
                return true;
            }
            var pip = PlayerPip.Instance;
            int completed = pip.data.perLevelData.Keys.Count(x => pip.data.perLevelData[x].completed && LevelManager.Instance.GetNode(x) != null && LevelManager.Instance.GetNode(x).IsLevel);
            return completed >= TargetNode.levelData.totemQuota;
        }
    }

    public static DoorType UpdateTarget(EndDoor door)
    {
        SceneNode current = LevelManager.Instance.GetNode(door.gameObject.scene);
        SceneNode target = door.TargetNode;
        if (current == null || target == null)
        {
            door.type = DoorType.Null;
        }
        else if (!current.IsHub)
        {
            door.type = DoorType.LevelExit;
        }
        else if (target.IsLevel)
        {
            door.type = DoorType.LevelEntrance;
        }
        else if (target.IsHub)
        {
            door.type = target.transform.parent == current.transform ? DoorType.SubHub : DoorType.HubExit;
        }
        else
        {
            door.type = DoorType.Null;
        }
        return door.type;
    }

    /// <summary>
    /// Re-derives every door's type once the bird has appeared and logs the locked ones.
    /// </summary>
    public static void CheckAll()
    {
        foreach (EndDoor door in FindObjectsOfType<EndDoor>())
        {
            if (UpdateTarget(door) != DoorType.Null && !door.ExitCondition)
            {
                Debug.Log("Door locked: " + door.name + " (" + door.type + " to " + door.TargetNode.LevelName + ")");
            }
        }
    }
}

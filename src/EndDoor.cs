using System;
using UnityEngine;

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

    public SceneNode TargetNode
    {
        get
        {
            throw new NotImplementedException("Level flow and save slots");
        }
    }

    public bool ExitCondition
    {
        get
        {
            throw new NotImplementedException("Level flow and save slots");
        }
    }

    public static DoorType UpdateTarget(EndDoor door)
    {
        throw new NotImplementedException("Level flow and save slots");
    }

    public static void CheckAll()
    {
        throw new NotImplementedException("Level flow and save slots");
    }
}

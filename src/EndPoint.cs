using System;
using UnityEngine;

public class EndPoint : BoxObject, ICollidesWith<Player>
{
    /// <summary>
    /// The end point whose results panel is showing.
    /// </summary>
    public static EndPoint endOfLevelEndPoint;

    public SceneReference nextLevel;

    public bool instantTransition;

    public bool suppressInstant;

    public SceneReference NextLevelTarget => nextLevel;

    public SceneNode NextLevel => LevelManager.Instance.GetNode(nextLevel);

    public SceneNode.StringVector2Pair Self => new SceneNode.StringVector2Pair(name, transform.position);

    public static void LevelInfoAction()
    {
        throw new NotImplementedException("Level flow and save slots");
    }

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, EndPoint>(other, this);
    }

    public void CollisionAction(Player other)
    {
        throw new NotImplementedException("Level flow and save slots");
    }

    public void GoToNext(int delay = -1, bool finishLevel = true)
    {
        throw new NotImplementedException("Level flow and save slots");
    }
}

using UnityEngine;

public class StartPoint : PlayObject
{
    public bool instantTransition;

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, StartPoint>(other, this);
    }
}

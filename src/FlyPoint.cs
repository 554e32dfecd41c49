using UnityEngine;

/// <summary>
/// A spot the boss flies to.
/// </summary>
public class FlyPoint : PlayObject
{
    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, FlyPoint>(other, this);
    }
}

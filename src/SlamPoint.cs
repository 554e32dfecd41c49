using UnityEngine;

/// <summary>
/// Where the boss lands to slam; nearest is the receptacle it threatens.
/// </summary>
public class SlamPoint : PlayObject
{
    public FightReceptacle nearest;

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, SlamPoint>(other, this);
    }
}

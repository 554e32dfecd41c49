using UnityEngine;

/// <summary>
/// The level's default spawn, registered with the object manager like every play object: PlayerPip
/// places the bird above it, with the entrance beam unless the transition is instant.
/// </summary>
public class StartPoint : PlayObject
{
    public bool instantTransition;

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, StartPoint>(other, this);
    }
}

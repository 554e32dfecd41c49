using System;
using UnityEngine;

public class LobOrb : DeadlyParticle
{
    public Coord position;

    public static LobOrb Spawn(Player player, Coord position, Coord velocity)
    {
        throw new NotImplementedException("Boss fight");
    }

    public override bool CollisionCondition(Player other)
    {
        throw new NotImplementedException("Boss fight");
    }

    public override void ApplyKnockback(Player other)
    {
        throw new NotImplementedException("Boss fight");
    }
}

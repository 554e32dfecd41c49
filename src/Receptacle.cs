using System;
using UnityEngine;

/// <summary>
/// Holds cloaks that the player puts in or takes out.
/// </summary>
public class Receptacle : BoxObject
{
    public int Count { get; set; }

    public bool Active { get; protected set; }

    public double Radius { get; protected set; }

    public Coord Position => (Coord)transform.position;

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, Receptacle>(other, this);
    }

    public int CloakDirection(Player player)
    {
        throw new NotImplementedException("Boss fight");
    }

    public bool BossExclusion(Player player)
    {
        throw new NotImplementedException("Boss fight");
    }
}

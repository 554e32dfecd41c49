using System;
using UnityEngine;

/// <summary>
/// Holds cloaks that the player puts in or takes out. Its circle is the box's square: a cloak
/// flight heading into it puts the bird's cloak in, one heading out of it takes a cloak out, one
/// cloak a flight.
/// </summary>
public class Receptacle : BoxObject, ICollidesWith<Player>, INotCollidesWith<Player>
{
    public const int MaxCount = 2;

    private bool transferred;

    private ReceptacleAvailableFX fx;

    public int Count { get; set; }

    public bool Active { get; protected set; }

    public double Radius { get; protected set; }

    public Coord Position => (Coord)transform.position;

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, Receptacle>(other, this);
    }

    protected override void OnAwake()
    {
        Active = true;
        Radius = Mathf.Abs(transform.localScale.x) / 2;
        fx = GetComponentInChildren<ReceptacleAvailableFX>();
    }

    public override bool CollisionCondition(Player other)
    {
        return Active && (other.Position - Position).Length < Radius;
    }

    /// <summary>
    /// While the bird flies on its cloak: 1 heading toward the centre, -1 heading away; else 0.
    /// </summary>
    public int CloakDirection(Player player)
    {
        return player.Cloaking ? Math.Sign(player.Velocity.Dot(Position - player.Position)) : 0;
    }

    /// <summary>
    /// True when the receptacle takes no cloak from the bird.
    /// </summary>
    public bool BossExclusion(Player player)
    {
        return !Accepts(player);
    }

    protected virtual bool Accepts(Player player)
    {
        return Count < MaxCount;
    }

    public virtual void CollisionAction(Player other)
    {
        if (!other.Cloaking)
        {
            transferred = false;
            return;
        }
        if (transferred)
        {
            return;
        }
        int direction = CloakDirection(other);
        if (direction > 0 && Accepts(other))
        {
            transferred = true;
            PutIn(other);
        }
        else if (direction < 0 && Count > 0)
        {
            transferred = true;
            TakeOut(other);
        }
    }

    public void NotCollisionAction(Player other)
    {
        if (!other.Cloaking)
        {
            transferred = false;
        }
    }

    protected virtual void PutIn(Player player)
    {
        Count = Math.Min(Count + 1, MaxCount);
        MakeGrabParticles(transform);
    }

    protected virtual void TakeOut(Player player)
    {
        Count--;
        MakeGrabParticles();
    }

    protected void MakeGrabParticles(Transform follow = null, bool evil = false)
    {
        if (fx != null)
        {
            fx.MakeGrabParticles(follow, evil);
        }
    }
}

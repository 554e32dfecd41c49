/*
 * Base for player-colliding particles: subclasses define the hit test and the knockback, and
 * Consume marks the particle used.
 */
using UnityEngine;

public abstract class DeadlyParticle : ClearOnLoadCheckpoint, ICollisionCondition<Player>
{
    protected bool used;

    public abstract bool CollisionCondition(Player other);

    public abstract void ApplyKnockback(Player other);

    public override void Collide<T>(T other)
    {
        Collide(this, other);
    }

    public void Consume()
    {
        used = true;
    }
}

/*
 * Spawn loads the orb from a resource, ties it to the given bird and that bird's boss, and starts
 * a looping sound that OnDestroyExtra fades out under the same loop name. Each fixed step the orb
 * first looks for a receptacle to turn it, then, once turned, steers at the boss, casts a ray
 * along the step's move against the level's surfaces, and moves. If the ray meets a surface, the
 * orb is destroyed. OnUpdate only copies position to the transform, so drawing follows the fixed
 * steps.
 */
using UnityEngine;

/// <summary>
/// The boss's lob: it flies straight and kills the bird it meets. A receptacle holding a cloak that
/// it enters spends the cloak and turns it back: then it chases the boss and hits it.
/// </summary>
public class LobOrb : DeadlyParticle, ICollisionCondition<BossfightController>
{
    /// <summary>
    /// Units per fixed step. A returned orb is set to exactly this speed every step, while a fresh
    /// orb keeps the velocity that Spawn was given.
    /// </summary>
    private const double speed = 16;

    // Half the boss's box height (32 x 96).
    private const double bossReach = 48;

    public Coord position;

    private Coord velocity;

    private Player player;

    private BossfightController boss;

    private bool returned;

    public static LobOrb Spawn(Player player, Coord position, Coord velocity)
    {
        LobOrb orb = Instantiate(Resources.Load<GameObject>("Bossfight/LobOrb")).GetComponent<LobOrb>();
        orb.player = player;
        orb.boss = player.Refs.boss;
        orb.position = position;
        orb.velocity = velocity;
        orb.transform.position = position.V3;
        AudioPool.PlayLoop(orb.boss.sound.lobConstant, "LobConstant", 0f, 0.25f, 0.25f, true);
        return orb;
    }

    protected override void OnFixedUpdate()
    {
        if (!returned)
        {
            foreach (Receptacle receptacle in MasterController.GetObjects().GetObjects<Receptacle>())
            {
                // A receptacle must hold a cloak to turn the orb, and the break makes one orb
                // spend at most one cloak. Once returned is set, the search never runs again.
                if (receptacle.Count > 0 && (position - receptacle.Position).Length < receptacle.Radius)
                {
                    receptacle.Count--;
                    returned = true;
                    break;
                }
            }
        }
        if (returned)
        {
            velocity = (boss.Position - position).OfLength(speed);
        }
        // The ray is cast before the move, so the orb still moves onto the surface in the step
        // that destroys it.
        Vector wall = MasterController.GetCollisionVectors().CollisionRay(position, position + velocity);
        position += velocity;
        if (wall.Exists)
        {
            Destroy(gameObject);
        }
    }

    protected override void OnUpdate()
    {
        transform.position = position.V3;
    }

    protected override void OnDestroyExtra()
    {
        AudioPool.PlayLoop(null, "LobConstant", 0.25f, 0f, 0.25f, true);
    }

    public override bool CollisionCondition(Player other)
    {
        // Position has already advanced this fixed step, so position - velocity is where the last
        // move began. Sweeping that whole segment against the bird's box keeps a fast orb from
        // passing through the bird between steps.
        return !used && !returned && Calc.SegBox(position - velocity, position, other.Hitbox.Bounds.A, other.Hitbox.Bounds.B);
    }

    public bool CollisionCondition(BossfightController other)
    {
        return returned && (other.Position - position).Length < bossReach;
    }

    public override void ApplyKnockback(Player other)
    {
        // Pushes the bird along the orb's heading with a fixed length of 8, whatever the orb's own
        // speed.
        other.Velocity += velocity.OfLength(8);
    }
}

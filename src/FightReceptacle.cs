using UnityEngine;

/// <summary>
/// A receptacle of the boss arena. The bird's first visit to one begins the fight. Early on a
/// cloak in it turns the boss's lob back at the boss (LobOrb); later the boss slams onto the one the
/// bird waits in while it is charged (holds a cloak) and its totem throws the boss off, and at the
/// last the boss sits in it until the bird brings the final cloak.
/// </summary>
public class FightReceptacle : Receptacle
{
    // The boss whose fight has begun; another scene's boss begins again.
    private static BossfightController begun;

    private BossfightController boss;

    private bool bossIn;

    /// <summary>Empty, so no slam is drawn here.</summary>
    public bool Available => Count == 0;

    public override void CollisionAction(Player other)
    {
        if (other.Refs.boss != null && begun != other.Refs.boss)
        {
            begun = other.Refs.boss;
            begun.Begin();
        }
        base.CollisionAction(other);
    }

    protected override bool Accepts(Player player)
    {
        return base.Accepts(player) || FinalBlowReady;
    }

    private bool FinalBlowReady => bossIn && boss.phase == 2 && boss.health == 0;

    protected override void PutIn(Player player)
    {
        base.PutIn(player);
        if (FinalBlowReady)
        {
            boss.FinalHit(this);
        }
    }

    /// <summary>
    /// For the last phase: the boss is out of it, and its cloaks go back to the bird.
    /// </summary>
    public void UseForPhaseTwo(Player player)
    {
        BossDeactivate();
        if (Count > 0)
        {
            MakeGrabParticles(player.transform);
        }
    }

    /// <summary>
    /// The boss has slammed down in it: a charged totem throws the boss off and spends the charge;
    /// at its last health the boss stays, drawing the receptacle's light to itself.
    /// </summary>
    public void BossActivate(Player player, BossfightController boss)
    {
        this.boss = boss;
        bossIn = true;
        if (boss.health > 0)
        {
            if (Count > 0)
            {
                Count--;
                boss.GetHitByReceptacle(this);
            }
        }
        else
        {
            MakeGrabParticles(boss.transform, true);
        }
    }

    public void BossDeactivate()
    {
        bossIn = false;
    }
}

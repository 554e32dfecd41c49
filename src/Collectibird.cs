using System;
using UnityEngine;

/// <summary>
/// A spirit bird. It hovers where it was placed until the player touches it, is counted once
/// (Total, the birds of this visit to the level) and then flies after the player, each later bird
/// a place further behind.
/// </summary>
public class Collectibird : BoxObject, ICollidesWith<Player>
{
    public static int Total { get; set; }

    public Coord Velocity { get; private set; }

    private Coord home;
    private Player follow;
    private int place;
    private int steps;
    private SpiritBirdAnimator animator;

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, Collectibird>(other, this);
    }

    protected override void OnStart()
    {
        home = (Coord)transform.position;
        animator = GetComponentInChildren<SpiritBirdAnimator>();
        animator.state.parent = this;
    }

    protected override void OnFixedUpdate()
    {
        steps++;
        Coord target = follow != null
            ? follow.Position + new Coord((follow.facingRight ? -24 : 24) * place, 48)
            : home + new Coord(0, 8 * Math.Sin(steps * 0.05));
        Coord position = (Coord)transform.position;
        // Eases a tenth of the way to its target each step.
        Velocity = (target - position) * 0.1;
        position += Velocity;
        transform.position = new Vector3((float)position.x, (float)position.y, transform.position.z);
        animator.FrameUpdate();
    }

    public void CollisionAction(Player other)
    {
        if (follow != null)
        {
            return;
        }
        follow = other;
        place = ++Total;
        Debug.Log("Spirit bird collected: " + name + " (" + Total + ")");
    }
}

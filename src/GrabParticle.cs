/*
 * Moves a spark each fixed step along a shrinking orbit round center while pulling it toward
 * follow; Set fixes its path and restarts it, and it is destroyed after forty steps or once follow
 * is gone.
 */
using UnityEngine;

/// <summary>
/// A spark that circles a receptacle and closes in on what it follows, then goes.
/// </summary>
public class GrabParticle : MonoBehaviour
{
    private const float steps = 40;

    private const double turn = 9;

    private Coord center;

    private Transform follow;

    private double radius;

    private Angle angle;

    private float t;

    public void Set(Coord center, Transform follow, double radius, Angle angle)
    {
        this.center = center;
        this.follow = follow;
        this.radius = radius;
        this.angle = angle;
        t = 0;
    }

    void FixedUpdate()
    {
        t += 1 / steps;
        if (follow == null || t >= 1)
        {
            Destroy(gameObject);
            return;
        }
        angle += (Angle)turn;
        Coord orbit = center + new Coord(angle, radius * (1 - t));
        // Weighting by t*t keeps it near the orbit early: at t = 0.5 it is only a quarter of the
        // way to follow.
        transform.position = Coord.Lerp(orbit, (Coord)follow.position, t * t).V3;
    }
}

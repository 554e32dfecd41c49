/*
 * Base for regions that keep a physics body floating inside their grid box. The clamps limit
 * velocity so that one step closes at most a tenth of the distance to a box edge.
 * ApplyAirborneBehavior pushes against gravity near the bottom and speeds the body up when its
 * projected peak stays below the upper band. The end point and player are looked up once in
 * OnStart. The PhysicsObject overloads wrap the object in Appliable so that both overloads share
 * one code path.
 */
using UnityEngine;

public abstract class DreamController : BoxObject, ICollisionCondition<Player>
{
    public static readonly bool NO_MUSIC = false;

    protected double border = 0.35;

    protected EndPoint end;

    protected Player player;

    public override void Collide<T>(T other)
    {
        Collide(this, other);
    }

    protected override void OnStart()
    {
        base.OnStart();
        end = Utils.FindObjectOfTypeIncludingInactive<EndPoint>();
        player = MasterController.GetPlayer();
    }

    protected void ApplyVerticalClamp(IAppliable other)
    {
        // Example: with the box spanning y 0 to 100 and the body at y 50, the vertical velocity is
        // clamped to the range -5 to 5.
        other.Velocity = new Coord(other.Velocity.x, Calc.Clamp(other.Velocity.y, (GridHitbox.A.y - other.Position.y) * 0.1, (GridHitbox.B.y - other.Position.y) * 0.1));
    }

    protected void ApplyHorizontalClamp(IAppliable other)
    {
        other.Velocity = new Coord(Calc.Clamp(other.Velocity.x, (GridHitbox.A.x - other.Position.x) * 0.1, (GridHitbox.B.x - other.Position.x) * 0.1), other.Velocity.y);
    }

    protected void ApplyAirborneBehavior(IAppliable other, double multiplier = 1, Coord? gravity = null)
    {
        Coord appliedGravity = gravity ?? other.Gravity;
        // With border 0.35 and a box centred at 50 and 100 tall, the lower threshold is 15 and the
        // upper threshold is 85.
        if (other.Position.y < GridHitbox.Center.y - GridHitbox.Dimensions.y * border)
        {
            // Below the lower band, with multiplier 1, this adds gravity times -3, a push opposite
            // to gravity three times its size.
            other.Velocity += appliedGravity * (-1 + -2 * multiplier);
        }
        else
        {
            // Above the lower band, with multiplier 1, this adds nothing; a larger multiplier adds
            // part of the gravity.
            other.Velocity += appliedGravity * (-1 + 1 * multiplier);
            // If the peak predicted from the current speed stays below the upper band, the body
            // gains the multiplier in its direction of travel.
            if (other.Position.y + Calc.PeakFromVelocity(other.Velocity.Length, -0.4) < GridHitbox.Center.y + GridHitbox.Dimensions.y * border)
            {
                other.Velocity += other.Velocity.NormOrZero * multiplier;
            }
        }
    }

    protected void ApplyVerticalClamp(PhysicsObject other) { ApplyVerticalClamp((Appliable)other); }

    protected void ApplyHorizontalClamp(PhysicsObject other) { ApplyHorizontalClamp((Appliable)other); }

    protected void ApplyAirborneBehavior(PhysicsObject other, double multiplier = 1, Coord? gravity = null) { ApplyAirborneBehavior((Appliable)other, multiplier, gravity); }

    public override bool CollisionCondition(Player other)
    {
        return true;
    }

    /// <summary>
    /// A struct view over a PhysicsObject; reads and writes pass straight through to that object.
    /// </summary>
    protected struct Appliable : IAppliable
    {
        private PhysicsObject obj;

        public Coord Velocity
        {
            get
            {
                return obj.Velocity;
            }

            set
            {
                obj.Velocity = value;
            }
        }

        public Coord Position
        {
            get
            {
                return obj.Position;
            }

            set
            {
                obj.Position = value;
            }
        }

        public Coord Gravity
        {
            get
            {
                return obj.Gravity;
            }
        }

        public static explicit operator Appliable(PhysicsObject other)
        {
            return new Appliable
            {
                obj = other
            };
        }
    }

    protected interface IAppliable
    {
        Coord Velocity { get; set; }

        Coord Position { get; set; }

        Coord Gravity { get; }
    }
}

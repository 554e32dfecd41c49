/*
 * Describes a box-shaped play object whose hitbox comes from the transform's position and absolute
 * scale and is then widened to the grid. The grid box is used both to draw the editor gizmo and to
 * test collisions. A Player collision goes through the same test as any physics object. Subclasses
 * pick the gizmo colour through BoxColor and add startup work through OnStart.
 */
using UnityEngine;

public abstract class BoxObject : PlayObject, ICollisionCondition<Player>
{
    public static float globalGizmoAlpha = 1f;

    public static Color GizmoColor
    {
        set
        {
            // Only a setter: the alpha is scaled by 0.7 and globalGizmoAlpha, so alpha 1 with a
            // global alpha of 0.5 draws at 0.35.
            Gizmos.color = new Color(
                value.r,
                value.g,
                value.b,
                value.a * 0.7f * globalGizmoAlpha
            );
        }
    }

    protected virtual Color BoxColor
    {
        get
        {
            return Color.white;
        }
    }

    public virtual Rectangle RawHitbox
    {
        get
        {
            // Abs keeps width and height positive when the object is mirrored with a negative
            // scale.
            return new Rectangle((Coord)transform.position, Mathf.Abs(transform.localScale.x), Mathf.Abs(transform.localScale.y));
        }
    }

    public Rectangle GridHitbox
    {
        get
        {
            // Corner A goes through Floor and corner B through Ceiling at GRID_SIZE, so gizmos and
            // collision use this box rather than RawHitbox.
            return new Rectangle(RawHitbox.A.Floor(VectorEditor.GRID_SIZE), RawHitbox.B.Ceiling(VectorEditor.GRID_SIZE));
        }
    }

    protected void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnDrawGizmos()
    {
        BoxObject.GizmoColor = this.BoxColor;
        Gizmos.DrawCube((Vector2)GridHitbox.Center, (Vector2)GridHitbox.Dimensions);
    }

    public virtual bool CollisionCondition(Player other)
    {
        return PhysicsCollisionCondition(other);
    }

    public virtual bool PhysicsCollisionCondition(PhysicsObject other)
    {
        return Calc.Intersect(GridHitbox, other.Hitbox.Bounds);
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
///     A stitchable box that is the basis for all stitchable surfaces.
/// </summary>
public abstract class StitchableBox : BoxObject
{
    /// <summary>
    ///     The major axes that another StitchableBox can be attached to.
    /// </summary>
    public enum Side
    {
        None,

        Right,

        Up,

        Left,

        Down
    }

    /// <summary>
    ///     The links this box has with others.
    /// </summary>
    [SerializeField] protected Links links;

    /// <summary>
    ///     A hacky way of drawing arbitrary rectangles.
    /// </summary>
    private static Mesh drawMesh;

    /// <summary>
    ///     A color used for the border of the offset indicator.
    /// </summary>
    private readonly Color outlineColor = Color.cyan;

    /// <summary>
    ///     A color used for the indicator when this is a link.
    /// </summary>
    private readonly Color targetColor = new Color(0.9f, 0.9f, 0.1f, 0.5f);

    /// <summary>
    ///     A color used for the indicator when this is not a link.
    /// </summary>
    private readonly Color zoneColor = new Color(0, 1, 1, 0.5f);

    /// <summary>
    ///     The offset to transform the surfaces detection.
    /// </summary>
    public Coord offset = Coord.Zero;

    public Coord multiplier = Coord.One;

    public override void Collide<T>(T other) {
        PlayObject.Collide(other, this);
    }

    protected override Color BoxColor {
        get { return Color.cyan; }
    }

    /// <summary>
    ///     Gets the inverse of an <see cref="Side" />.
    /// </summary>
    /// <param name="side">That <see cref="Side" /> to get the inverse of.</param>
    /// <returns>The <see cref="Side" /> inverse of the input.</returns>
    public static Side Inverse(Side side) {
        // None and any unlisted value map to None.
        switch (side) {
            case Side.Right: return Side.Left;
            case Side.Up: return Side.Down;
            case Side.Left: return Side.Right;
            case Side.Down: return Side.Up;
            default: return Side.None;
        }
    }

    /// <summary>
    ///     Sets a link for this <see cref="StitchableBox" />.
    /// </summary>
    /// <param name="side">The <see cref="Side" /> of this <see cref="StitchableBox" /> to connect.</param>
    /// <param name="other">The <see cref="StitchableBox" /> to connect.</param>
    public void Set(Side side, StitchableBox other) {
        // Both Get calls make sure each dictionary holds the side key before indexing.
        // other.Get(side) creates the same side, not the inverse one that is then written.
        if (other != null) {
            Get(side);
            other.Get(side);
            // The back-link is written on the other box so the stitch is two-way.
            other.links[Inverse(side)] = this;
            links[side] = other;
        }
        else {
            Get(side);
            // On unlinking, the neighbour's back-reference is cleared too, keeping both sides
            // consistent.
            if (links[side] != null) {
                links[side].links[Inverse(side)] = null;
            }

            links[side] = null;
        }
    }

    /// <summary>
    ///     Gets the stitched <see cref="StitchableBox" /> on a side.
    /// </summary>
    /// <param name="side">The side to which to retrieve a link from.</param>
    public StitchableBox Get(Side side) {
        if (links == null) {
            links = new Links();
        }

        // Missing keys are stored as null so later indexing never throws.
        if (!links.ContainsKey(side)) {
            links.Add(side, null);
        }

        return links[side];
    }

    /// <summary>
    ///     Gets the stitched <see cref="StitchableBox" /> on a <see cref="Side" /> without a null check.
    /// </summary>
    /// <param name="side">The side to which to retrieve a link from.</param>
    /// <returns>The value at the given <see cref="Side" />.</returns>
    protected StitchableBox GetUnsafe(Side side) {
        // Throws if links is null or the side key was never added through Get.
        return links[side];
    }

    /// <summary>
    ///     Gets the stitched <see cref="StitchableBox" /> on a <see cref="Side" /> with a null check.
    /// </summary>
    /// <param name="side">The side to which to retrieve a link from.</param>
    /// <returns>The value at the given <see cref="Side" /> if the <see cref="Side" /> can still be stitched to.</returns>
    public StitchableBox GetChecked(Side side) {
        StitchableBox other = Get(side);
        // fromUnstitched is false because this side is already linked; only the distance test is
        // rechecked.
        return other != null && CanStitch(side, Get(side), false) ? other : null;
    }

    /// <summary>
    ///     Gets a value indicating whether or not a given <see cref="StitchableBox" />
    ///     can still be stitched to this one on this <see cref="Side" />.
    /// </summary>
    /// <param name="side">The <see cref="Side" /> to check if contacts still exist.</param>
    /// <param name="other">The <see cref="StitchableBox" /> to check with.</param>
    /// <param name="fromUnstitched">Whether both facing sides must currently be unstitched.</param>
    /// <returns>True if the given <see cref="StitchableBox" /> is close enough to this one on a given <see cref="Side" />.</returns>
    public bool CanStitch(Side side, StitchableBox other, bool fromUnstitched = true) {
        if (fromUnstitched) {
            // A new stitch needs both facing sides free.
            if (Get(side) != null || other.Get(Inverse(side)) != null) {
                return false;
            }
        }

        switch (side) {
            // Requires a strict gap: boxes that touch or overlap cannot stitch on that side.
            case Side.Right: return GridHitbox.X2 < other.GridHitbox.X1;
            case Side.Up: return GridHitbox.Y2 < other.GridHitbox.Y1;
            case Side.Left: return GridHitbox.X1 > other.GridHitbox.X2;
            case Side.Down: return GridHitbox.Y1 > other.GridHitbox.Y2;
            default: return false;
        }
    }

    public Rectangle Offset {
        // Centred on the hitbox centre plus offset, with each dimension scaled by multiplier; a
        // negative multiplier gives a negative size.
        get { return new Rectangle(GridHitbox.Center + offset, GridHitbox.Dimensions.x * multiplier.x, GridHitbox.Dimensions.y * multiplier.y); }
    }

    public Vector3 OffsetPoint {
        // The handle sits a quarter of the size toward the lower left of the offset centre. The
        // setter inverts this, so setting then getting gives back the same point.
        get { return (Vector2) (GridHitbox.Center + offset + GridHitbox.Dimensions * -0.25); }
        set { offset = (Coord) value - (GridHitbox.Center + GridHitbox.Dimensions * -0.25); }
    }

    public Vector3 OffsetCorner {
        get { return (Vector2) (GridHitbox.Center + offset + GridHitbox.Dimensions * multiplier * 0.5); }
        // Inverse of the getter: for dimensions (4,2) and a corner 3,1 from the offset centre,
        // multiplier becomes (1.5,1).
        set { multiplier = ((Coord) value - (GridHitbox.Center + offset)) / (GridHitbox.Dimensions * 0.5); }
    }

    public Vector3 OffsetCenter {
        get { return (Vector2) (GridHitbox.Center + offset); }
    }

    private struct SideComparer : IEqualityComparer<Side>
    {
        public bool Equals(Side x, Side y) {
            return x == y;
        }

        public int GetHashCode(Side obj) {
            return ((int) obj).GetHashCode();
        }
    }

    /// <summary>
    ///     A dictionary that stores the different relations to other <see cref="StitchableBox" />es.
    /// </summary>
    [System.Serializable]
    protected class Links : SerializableDictionary<Side, StitchableBox>
    {
        /// <summary>
        /// A dedicated comparer compares enum keys directly instead of through the default
        /// comparer.
        /// </summary>
        public Links() : base(new SideComparer()) {}
    }

    protected override void OnDrawGizmos() {
        GizmoColor = zoneColor;
        Gizmos.DrawCube((Vector2) GridHitbox.Center, (Vector2) GridHitbox.Dimensions);
        if (Get(Side.Right) != null) {
            // Fills the gap between this box and its right or lower neighbour. Only Right and Down
            // are drawn, so each link appears once.
            Gizmos.DrawMesh(MakeQuad(GridHitbox.B.V2, GridHitbox.LR.V2, Get(Side.Right).GridHitbox.A.V2, Get(Side.Right).GridHitbox.UL.V2));
        }

        if (Get(Side.Down) != null) {
            Gizmos.DrawMesh(MakeQuad(GridHitbox.LR.V2, GridHitbox.A.V2, Get(Side.Down).GridHitbox.UL.V2, Get(Side.Down).GridHitbox.B.V2));
        }

        GizmoColor = Color.red;
        if (Get(Side.Right) != null) {
            // Reversed winding draws the back face, so the quad shows from either side.
            Gizmos.DrawMesh(MakeQuad(GridHitbox.B.V2, GridHitbox.LR.V2, Get(Side.Right).GridHitbox.A.V2, Get(Side.Right).GridHitbox.UL.V2, true));
        }

        if (Get(Side.Down) != null) {
            Gizmos.DrawMesh(MakeQuad(GridHitbox.LR.V2, GridHitbox.A.V2, Get(Side.Down).GridHitbox.UL.V2, Get(Side.Down).GridHitbox.B.V2, true));
        }

        GizmoColor = targetColor;
        Gizmos.DrawLine((Vector2) GridHitbox.A, (Vector2) (GridHitbox.Center + GridHitbox.Dimensions * multiplier * new Coord(-0.5, -0.5) + offset));
        Gizmos.DrawLine((Vector2) GridHitbox.B, (Vector2) (GridHitbox.Center + GridHitbox.Dimensions * multiplier * new Coord(0.5, 0.5) + offset));
        Gizmos.DrawLine((Vector2) GridHitbox.LR, (Vector2) (GridHitbox.Center + GridHitbox.Dimensions * multiplier * new Coord(0.5, -0.5) + offset));
        Gizmos.DrawLine((Vector2) GridHitbox.UL, (Vector2) (GridHitbox.Center + GridHitbox.Dimensions * multiplier * new Coord(-0.5, 0.5) + offset));
    }

    protected void OnDrawGizmosSelected() {
        GizmoColor = targetColor;
        Gizmos.DrawCube((Vector2) (GridHitbox.Center + offset), (Vector2) (GridHitbox.Dimensions * multiplier.Abs));
        GizmoColor = outlineColor;
        Gizmos.DrawWireCube((Vector2) GridHitbox.Center, (Vector2) GridHitbox.Dimensions);
        Gizmos.DrawLine((Vector2) GridHitbox.Center, (Vector2) (GridHitbox.Center + offset));
    }

    /// <summary>
    /// A yucky hack to arbitrarily draw a rectangle.
    /// </summary>
    /// <param name="a">A position.</param>
    /// <param name="b">A position.</param>
    /// <param name="c">A position.</param>
    /// <param name="d">A position.</param>
    /// <param name="reverse">If the rectangle should be reversed.</param>
    /// <returns>A <see cref="Mesh"/> rectangle with these points.</returns>
    private Mesh MakeQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, bool reverse = false) {
        // A single shared mesh is reused and cleared for every quad, so each returned mesh is only
        // valid until the next MakeQuad call.
        if (drawMesh == null) {
            drawMesh = new Mesh();
            drawMesh.MarkDynamic();
        } else {
            drawMesh.Clear(false);
        }

        Vector3[] verts = new Vector3[4];
        verts[0] = a;
        verts[1] = b;
        verts[2] = c;
        verts[3] = d;

        int[] tris = new int[6];
        if (reverse) {
            tris[0] = 0;
            tris[1] = 1;
            tris[2] = 2;

            tris[3] = 2;
            tris[4] = 3;
            tris[5] = 0;
        } else {
            tris[0] = 2;
            tris[1] = 1;
            tris[2] = 0;

            tris[3] = 0;
            tris[4] = 3;
            tris[5] = 2;
        }

        drawMesh.vertices = verts;
        drawMesh.triangles = tris;
        drawMesh.RecalculateBounds();
        drawMesh.RecalculateNormals();
        return drawMesh;
    }
}

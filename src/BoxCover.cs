using System;

/// <summary>
/// An axis-aligned box that grows to cover points (the camera's play space). new BoxCover() is
/// empty: the first point added replaces it.
/// </summary>
public struct BoxCover
{
    private Coord min;
    private Coord max;
    private bool exists;

    public BoxCover(Coord a, Coord b)
    {
        min = Coord.Min(a, b);
        max = Coord.Max(a, b);
        exists = true;
    }

    public Coord Min => min;
    public Coord Max => max;
    public Coord Center => (min + max) * 0.5;
    public Coord Dimensions => max - min;

    /// <summary>
    /// This box moved to lie inside outer, and first scaled down (keeping its shape, as the camera's
    /// view keeps its aspect) when it is too big to fit.
    /// </summary>
    public BoxCover ContainIn(BoxCover outer)
    {
        Coord room = outer.Dimensions / Dimensions;
        Coord half = Dimensions * (0.5 * Math.Min(1.0, Math.Min(room.x, room.y)));
        Coord center = Coord.Clamp(Center, outer.min + half, outer.max - half);
        return new BoxCover(center - half, center + half);
    }

    public static BoxCover operator |(BoxCover box, Coord point)
    {
        return box.exists ? new BoxCover(Coord.Min(box.min, point), Coord.Max(box.max, point)) : new BoxCover(point, point);
    }

    public static implicit operator BoxCover(Rectangle r)
    {
        return new BoxCover(r.A, r.B);
    }
}

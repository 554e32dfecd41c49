using System;
using UnityEngine;

/// <summary>
/// Represents a rectangle with center and width/height coordinates and things associated with collecting such.
/// </summary>

public struct Rectangle : IShape {
    /// <summary>
    /// The rectangle is stored as center and size, so moving it never touches width or height; the
    /// edges and corners are derived on each read.
    /// </summary>
    private Coord center;
    private double width;
    private double height;
    /// <summary>
    /// Basic constructor to create a rectangle directly from four values, complying
    /// with x1,y1 and x2,y2 being bounds forming center and dimentions.
    /// </summary>
    /// <param name="x1">First point X.</param>
    /// <param name="y1">First point Y.</param>
    /// <param name="x2">Final point X.</param>
    /// <param name="y2">Final point Y.</param>
    public Rectangle(double x1, double y1, double x2, double y2) {
        // Averaging and taking absolute differences makes the corner order irrelevant: (4,6) to
        // (0,2) gives center (2,4), width 4, height 4.
        center = new Coord((x1 + x2) * 0.5, (y1 + y2) * 0.5);
        width = Math.Abs(x2 - x1);
        height = Math.Abs(y2 - y1);
    }

    /// <summary>
    /// Basic constructor for a rectangle, but from coords.
    /// </summary>
    /// <param name="a">First point.</param>
    /// <param name="b">Second point.</param>
    public Rectangle(Coord a, Coord b) {
        // As with the four-value constructor, either diagonal pair of corners gives the same
        // rectangle.
        center = (a + b) * 0.5;
        width = Math.Abs(a.x - b.x);
        height = Math.Abs(a.y - b.y);
    }
    
    /// <summary>
    /// Constructor based on a center and dimentions.
    /// </summary>
    /// <param name="center">Center point.</param>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    public Rectangle(Coord center, double width, double height) {
        // Width and height are stored as given, with no absolute value, so a negative size here
        // swaps the meaning of the edge properties.
        this.center = center;
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// Recenter constructor.
    /// </summary>
    /// <param name="rect">The rectangle whose dimentions we're using.</param>
    /// <param name="newcenter">The new center.</param>
    public Rectangle(Rectangle rect, Coord newcenter) {
        // Keeps the size of rect exactly and only replaces the center.
        center = newcenter;
        width = rect.width;
        height = rect.height;
    }

    /// <summary>
    /// Gets the lower left corner.
    /// </summary>
    /// <value>Lower left corner.</value>
    public Coord A {
        get {
            return new Coord(center.x - width * 0.5, center.y - height * 0.5);
        }
    }

    /// <summary>
    /// Gets the upper right corner.
    /// </summary>
    /// <value>Upper right corner.</value>
    public Coord B {
        get {
            return new Coord(center.x + width * 0.5, center.y + height * 0.5);
        }
    }

    /// <summary>
    /// Gets the lower right corner.
    /// </summary>
    /// <value>Lower right corner.</value>
    public Coord LR {
        get {
            return new Coord(center.x + width * 0.5, center.y - height * 0.5);
        }
    }
    
    /// <summary>
    /// Gets the upper left corner.
    /// </summary>
    /// <value>Upper left corner.</value>
    public Coord UL {
        get {
            return new Coord(center.x - width * 0.5, center.y + height * 0.5);
        }
    }

    /// <summary>
    /// Left edge.
    /// </summary>
    /// <value>Left edge.</value>
    public double X1 {
        get {
            return center.x - width * 0.5;
        }
    }

    /// <summary>
    /// Right edge.
    /// </summary>
    /// <value>Right edge.</value>
    public double X2 {
        get {
            return center.x + width * 0.5;
        }
    }

    /// <summary>
    /// Lower edge.
    /// </summary>
    /// <value>Lower edge.</value>
    public double Y1 {
        get {
            return center.y - height * 0.5;
        }
    }

    /// <summary>
    /// Upper edge.
    /// </summary>
    /// <value>Upper edge.</value>
    public double Y2 {
        get {
            return center.y + height * 0.5;
        }
    }

    /// <summary>
    /// Gets the center.
    /// </summary>
    /// <value>The center.</value>
    public Coord Center {
        get {
            return center;
        }
    }

    /// <summary>
    /// Gets the width and height as a coord.
    /// </summary>
    /// <value>Width and height as coordinates.</value>
    public Coord Dimensions {
        get {
            return new Coord(width, height);
        }
    }

    /// <summary>
    /// Gets itself, essentially.
    /// </summary>
    /// <value>Itself.</value>
    public Rectangle Bounds {
        get {
            return this;
        }
    }

    /// <summary>
    /// Changes the shape's center coordinate wherever it is.
    /// </summary>
    /// <returns>A copy of the shape at the new center.</returns>
    /// <param name="c">The new coordinate.</param>
    public IShape Recenter(Coord c) {
        return new Rectangle(this, c);
    }

    /// <summary>
    /// Unlike Recenter, this changes this value in place; on a copy of the struct the change does
    /// not reach the original.
    /// </summary>
    public void RecenterSelf(Coord c) {
        center = c;
    }

    /// <summary>
    /// An intersection method for seeing if a vector collides with an object or not.
    /// </summary>
    /// <returns>True if the vector falls inside the shape.</returns>
    /// <param name="v">The vector/point.</param>
    /// <param name="epsilon">The epsilon of padding it has.</param>
    public bool VectorCollide(Vector v, double epsilon = 0.0) {
        return Calc.Intersect(this, v, epsilon);
    }

    /// <summary>
    /// A method for sweeping a one-dimentional vector through an object from some departure coordinate.
    /// Intended for movers, but certainly not exclusively.
    /// </summary>
    /// <returns>The amount distance the coordinate will have to travel to hit the shape. -1.0 if it cannot sweep.</returns>
    /// <param name="v">The vector or point.</param>
    /// <param name="delta">The coordinate the point will start at to sweep.</param>
    /// <param name="segment">If the vector should be considered a line segment instead of infinite.</param>
    /// <param name="epsilon">The epsilon to be considered.</param>
    public double VectorSweep(Vector v, Coord delta, bool segment = true, double epsilon = 0.0) {
        return Calc.Sweep(this, delta, v, segment, epsilon);
    }

    /// <summary>
    /// Finds the position of a point along a vector it falls upon, assuming it does.
    /// Uses some dynamic value of -1.0 to 2.0 depending on side to side skew.
    /// </summary>
    /// <returns>The position on the point scaled from (arbitrary) -1.0f to 2.0f.</returns>
    /// <param name="v">The point the line is drawn from on the cardinal quadrant.</param>
    public double PositionOnVector(Vector v) {
        // A point vector only has the four cardinal quadrants; any diagonal quadrant reaches the
        // default case and throws.
        if (v.IsPoint) {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                    return Calc.PointProject(v.Start, new Coord(X2, Y1), new Coord(X1, Y1));
                case Angle.Q.Up:
                    return Calc.PointProject(v.Start, new Coord(X2, Y2), new Coord(X2, Y1));
                case Angle.Q.Left:
                    return Calc.PointProject(v.Start, new Coord(X1, Y2), new Coord(X2, Y2));
                case Angle.Q.Down:
                    return Calc.PointProject(v.Start, new Coord(X1, Y1), new Coord(X1, Y2));
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        } else {
            double min;
            double max;
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                    min = Calc.PointProject(new Coord(X1, Y1), v.Start, v.End);
                    max = Calc.PointProject(new Coord(X2, Y1), v.Start, v.End);
                    // Scales the far corner's projection against the span between the two bottom
                    // corners; with min 0.2 and max 0.8 the result is 0.8 / 1.6 = 0.5.
                    return max / (max - min + 1.0);
                case Angle.Q.UpRight:
                    // In a diagonal quadrant only one corner leads the shape, so its projection is
                    // returned without scaling.
                    return Calc.PointProject(new Coord(X2, Y1), v.Start, v.End);
                case Angle.Q.Up:
                    min = Calc.PointProject(new Coord(X2, Y1), v.Start, v.End);
                    max = Calc.PointProject(new Coord(X2, Y2), v.Start, v.End);
                    return max / (max - min + 1.0);
                case Angle.Q.UpLeft:
                    return Calc.PointProject(new Coord(X2, Y2), v.Start, v.End);
                case Angle.Q.Left:
                    min = Calc.PointProject(new Coord(X2, Y2), v.Start, v.End);
                    max = Calc.PointProject(new Coord(X1, Y2), v.Start, v.End);
                    return max / (max - min + 1.0);
                case Angle.Q.DownLeft:
                    return Calc.PointProject(new Coord(X1, Y2), v.Start, v.End);
                case Angle.Q.Down:
                    min = Calc.PointProject(new Coord(X1, Y2), v.Start, v.End);
                    max = Calc.PointProject(new Coord(X1, Y1), v.Start, v.End);
                    return max / (max - min + 1.0);
                case Angle.Q.DownRight:
                    return Calc.PointProject(new Coord(X1, Y1), v.Start, v.End);
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        }
    }

    /// <summary>
    /// Finds the distance past the head of the given vector.
    /// </summary>
    /// <returns>The distance in world units.</returns>
    /// <param name="v">The vector to examine.</param>
    public double DistancePastHead(Vector v) {
        if (v.IsPoint) {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                    // The projection is a fraction along an edge, so multiplying by the width or
                    // height turns it into world units.
                    return Calc.PointProject(v.Start, new Coord(X2, Y1), new Coord(X1, Y1)) * width;
                case Angle.Q.Up:
                    return Calc.PointProject(v.Start, new Coord(X2, Y2), new Coord(X2, Y1)) * height;
                case Angle.Q.Left:
                    return Calc.PointProject(v.Start, new Coord(X1, Y2), new Coord(X2, Y2)) * width;
                case Angle.Q.Down:
                    return Calc.PointProject(v.Start, new Coord(X1, Y1), new Coord(X1, Y2)) * height;
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        } else {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                case Angle.Q.UpRight:
                    // Each pair of quadrants shares the same leading corner, and the projection is
                    // scaled by the vector's length into world units.
                    return Calc.PointProject(new Coord(X2, Y1), v.Start, v.End) * v.Length;
                case Angle.Q.Up:
                case Angle.Q.UpLeft:
                    return Calc.PointProject(new Coord(X2, Y2), v.Start, v.End) * v.Length;
                case Angle.Q.Left:
                case Angle.Q.DownLeft:
                    return Calc.PointProject(new Coord(X1, Y2), v.Start, v.End) * v.Length;
                case Angle.Q.Down:
                case Angle.Q.DownRight:
                    return Calc.PointProject(new Coord(X1, Y1), v.Start, v.End) * v.Length;
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        }
    }

    /// <summary>
    /// Finds the distance past the tail of the given vector.
    /// </summary>
    /// <returns>The distance in world units.</returns>
    /// <param name="v">The vector to examine.</param>
    public double DistancePastTail(Vector v) {
        if (v.IsPoint) {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                    return Calc.PointProject(v.Start, new Coord(X1, Y1), new Coord(X2, Y1)) * width;
                case Angle.Q.Up:
                    return Calc.PointProject(v.Start, new Coord(X2, Y1), new Coord(X2, Y2)) * height;
                case Angle.Q.Left:
                    return Calc.PointProject(v.Start, new Coord(X2, Y2), new Coord(X1, Y2)) * width;
                case Angle.Q.Down:
                    return Calc.PointProject(v.Start, new Coord(X1, Y2), new Coord(X1, Y1)) * height;
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        } else {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                case Angle.Q.DownRight:
                    // The projection runs from End back to Start, so the distance is measured from
                    // the tail instead of the head.
                    return Calc.PointProject(new Coord(X1, Y1), v.End, v.Start) * v.Length;
                case Angle.Q.UpRight:
                case Angle.Q.Up:
                    return Calc.PointProject(new Coord(X2, Y1), v.End, v.Start) * v.Length;
                case Angle.Q.UpLeft:
                case Angle.Q.Left:
                    return Calc.PointProject(new Coord(X2, Y2), v.End, v.Start) * v.Length;
                case Angle.Q.DownLeft:
                case Angle.Q.Down:
                    return Calc.PointProject(new Coord(X1, Y2), v.End, v.Start) * v.Length;
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        }
    }

    /// <summary>
    /// Finds the distance over or under a vector point/line, based on would-be snap points.
    /// </summary>
    /// <returns>Over/under for, well, over/under.</returns>
    /// <param name="v">Vector to examine.</param>
    public double DistanceOverVector(Vector v) {
        if (v.IsPoint) {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                    return Calc.PointSurface(v.Start, new Coord(X2, Y1), new Coord(X1, Y1));
                case Angle.Q.Up:
                    return Calc.PointSurface(v.Start, new Coord(X2, Y2), new Coord(X2, Y1));
                case Angle.Q.Left:
                    return Calc.PointSurface(v.Start, new Coord(X1, Y2), new Coord(X2, Y2));
                case Angle.Q.Down:
                    return Calc.PointSurface(v.Start, new Coord(X1, Y1), new Coord(X1, Y2));
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        } else {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                    // On cardinal surfaces the edge midpoint is used rather than a corner, so flat
                    // contact is measured from the middle of the side.
                    return Calc.PointSurface(new Coord(Center.x, Y1), v.Start, v.End);
                case Angle.Q.UpRight:
                    return Calc.PointSurface(new Coord(X2, Y1), v.Start, v.End);
                case Angle.Q.Up:
                    return Calc.PointSurface(new Coord(X2, Center.y), v.Start, v.End);
                case Angle.Q.UpLeft:
                    return Calc.PointSurface(new Coord(X2, Y2), v.Start, v.End);
                case Angle.Q.Left:
                    return Calc.PointSurface(new Coord(Center.x, Y2), v.Start, v.End);
                case Angle.Q.DownLeft:
                    return Calc.PointSurface(new Coord(X1, Y2), v.Start, v.End);
                case Angle.Q.Down:
                    return Calc.PointSurface(new Coord(X1, Center.y), v.Start, v.End);
                case Angle.Q.DownRight:
                    return Calc.PointSurface(new Coord(X1, Y1), v.Start, v.End);
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        }
    }

    /// <summary>
    /// Snaps the center of the rectangle to a vector.
    /// Primarily used for collision resolution.
    /// Assumes the rectangle collides with a point, nothing is done otherwise.
    /// </summary>
    /// <param name="v">The vector to collide with.</param>
    /// <param name="point">The point/coordinate relative to this snap.</param>
    public Coord SnapCenterTo(Vector v, Coord point) {
        if (v.IsPoint) {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                    // The point surface is stood in for by a two-unit line through the point,
                    // offset by half the size, so the center comes to rest half a rectangle away
                    // from it.
                    return Calc.PointSnapped(point, v.Start + new Coord(-1.0, height * 0.5), v.Start + new Coord(1.0, height * 0.5));
                case Angle.Q.Up:
                    return Calc.PointSnapped(point, v.Start + new Coord(-width * 0.5, -1.0), v.Start + new Coord(-width * 0.5, 1.0));
                case Angle.Q.Left:
                    return Calc.PointSnapped(point, v.Start + new Coord(1.0, -height * 0.5), v.Start + new Coord(-1.0, -height * 0.5));
                case Angle.Q.Down:
                    return Calc.PointSnapped(point, v.Start + new Coord(width * 0.5, 1.0), v.Start + new Coord(width * 0.5, -1.0));
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        } else {
            switch (v.Angle.Quadrant) {
                case Angle.Q.Right:
                    // The vector is moved by half the size toward the side the rectangle sits on,
                    // and the center is snapped onto that shifted line.
                    return Calc.PointSnapped(point, v.Start + new Coord(0.0, height * 0.5), v.End + new Coord(0.0, height * 0.5));
                case Angle.Q.UpRight:
                    return Calc.PointSnapped(point, v.Start + new Coord(-width * 0.5, height * 0.5), v.End + new Coord(-width * 0.5, height * 0.5));
                case Angle.Q.Up:
                    return Calc.PointSnapped(point, v.Start + new Coord(-width * 0.5, 0.0), v.End + new Coord(-width * 0.5, 0.0));
                case Angle.Q.UpLeft:
                    return Calc.PointSnapped(point, v.Start + new Coord( -width * 0.5, -height * 0.5), v.End + new Coord(-width * 0.5, -height * 0.5));
                case Angle.Q.Left:
                    return Calc.PointSnapped(point, v.Start + new Coord(0.0, -height * 0.5), v.End + new Coord(0.0, -height * 0.5));
                case Angle.Q.DownLeft:
                    return Calc.PointSnapped(point, v.Start + new Coord(width * 0.5, -height * 0.5), v.End + new Coord(width * 0.5, -height * 0.5));
                case Angle.Q.Down:
                    return Calc.PointSnapped(point, v.Start + new Coord(width * 0.5, 0.0), v.End + new Coord(width * 0.5, 0.0));
                case Angle.Q.DownRight:
                    return Calc.PointSnapped(point, v.Start + new Coord(width * 0.5, height * 0.5), v.End + new Coord(width * 0.5, height * 0.5));
                default:
                    throw new ArgumentException("Something is horribly wrong with the Vector you just passed in here.");
            }
        }
    }

    /// <summary>
    /// Snaps the center of the rectangle to a vector from its current center.
    /// </summary>
    /// <param name="v">The vector to collide with.</param>
    public Coord SnapCenterTo(Vector v) {
        return SnapCenterTo(v, Center);
    }

    /// <summary>
    /// Offsets a rectangle's center without having to re-evaluate width and height constantly to stop floating point arithmetic problems.
    /// </summary>
    public static Rectangle operator +(Rectangle rect, Coord delta) {
        // Only the center moves, so repeated offsets never build rounding error into the size.
        return new Rectangle(rect, rect.center + delta);
    }

    /// <summary>
    /// Offsets a rectangle's center without having to re-evaluate width and height constantly to stop floating point arithmetic problems.
    /// </summary>
    public static Rectangle operator -(Rectangle rect, Coord delta) {
        return new Rectangle(rect, rect.center - delta);
    }
}

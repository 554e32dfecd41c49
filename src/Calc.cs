using System;

public static class Calc
{
    /// <summary>
    /// One tolerance for world units, fractions of a segment or a step, and degrees alike.
    /// </summary>
    public const double epsilon = 1e-6;

    //=================
    //Numbers: the value comes first, then the range.

    public static double Lerp(double t, double a, double b)
    {
        return a + (b - a) * t;
    }

    public static float Lerp(float t, float a, float b)
    {
        return a + (b - a) * t;
    }

    public static double Along(double x, double a, double b)
    {
        return (x - a) / (b - a);
    }

    public static float Along(float x, float a, float b)
    {
        return (x - a) / (b - a);
    }

    public static double AlongClamp(double x, double a, double b)
    {
        return Clamp01(Along(x, a, b));
    }

    public static float AlongClamp(float x, float a, float b)
    {
        return Clamp(Along(x, a, b), 0f, 1f);
    }

    public static T Clamp<T>(T v, T min, T max) where T : IComparable<T>
    {
        if (v.CompareTo(min) < 0)
        {
            return min;
        }
        return v.CompareTo(max) > 0 ? max : v;
    }

    public static double Clamp01(double v)
    {
        return Clamp(v, 0.0, 1.0);
    }

    /// <summary>
    /// NaN counts as outside.
    /// </summary>
    public static bool Outside(double v, double min, double max)
    {
        return !(min <= v && v <= max);
    }

    /// <summary>
    /// A modulo that never goes negative, for wrapping indices.
    /// </summary>
    public static int MOD(int a, int n)
    {
        return (a % n + n) % n;
    }

    public static int GCD(double a, double b)
    {
        int x = (int)Math.Round(a);
        int y = (int)Math.Round(b);
        while (y != 0)
        {
            int r = x % y;
            x = y;
            y = r;
        }
        return x;
    }

    public static int Length<T>() where T : struct, Enum
    {
        return Enum.GetValues<T>().Length;
    }

    public static double SineTween(double t)
    {
        return 0.5 - 0.5 * Math.Cos(Math.PI * t);
    }

    public static float SineTween(float t)
    {
        return (float)SineTween((double)t);
    }

    /// <summary>
    /// Height that an upward speed v reaches under gravity g (negative).
    /// </summary>
    public static double PeakFromVelocity(double v, double g)
    {
        return v * v / (-2.0 * g);
    }

    public static double VelocityFromPeak(double h, double g)
    {
        return Math.Sqrt(-2.0 * g * h);
    }

    public static T Split<T>(Angle.Q q, T right, T up, T left, T down, string error)
    {
        switch (q)
        {
            case Angle.Q.Right:
                return right;
            case Angle.Q.Up:
                return up;
            case Angle.Q.Left:
                return left;
            case Angle.Q.Down:
                return down;
            default:
                throw new ArgumentException(error);
        }
    }

    public static T Split<T>(Vector.Kind k, T ground, T right, T left, T ceiling, string error)
    {
        switch (k)
        {
            case Vector.Kind.Ground:
                return ground;
            case Vector.Kind.Right:
                return right;
            case Vector.Kind.Left:
                return left;
            case Vector.Kind.Ceiling:
                return ceiling;
            default:
                throw new ArgumentException(error);
        }
    }

    /// <summary>
    /// True when other is not null and of the same type, so Equals may cast it.
    /// </summary>
    public static bool PreCheckEquals(object self, object other)
    {
        return other != null && other.GetType() == self.GetType();
    }

    //=================
    //Geometry: y up; "left of a->b" is the air side of a clockwise solid's edge.

    private static double Cross(Coord a, Coord b)
    {
        return a.x * b.y - a.y * b.x;
    }

    /// <summary>
    /// Positive when a, b, c turn left.
    /// </summary>
    public static double CCW(Coord a, Coord b, Coord c)
    {
        return Cross(b - a, c - a);
    }

    /// <summary>
    /// Whether the segments meet. Touching ends and collinear overlaps count unless strict.
    /// </summary>
    public static bool SegSeg(Coord a1, Coord a2, Coord b1, Coord b2, bool strict)
    {
        double a1Side = CCW(b1, b2, a1);
        double a2Side = CCW(b1, b2, a2);
        double b1Side = CCW(a1, a2, b1);
        double b2Side = CCW(a1, a2, b2);
        if (strict)
        {
            return a1Side * a2Side < 0 && b1Side * b2Side < 0;
        }
        return a1Side * a2Side <= 0 && b1Side * b2Side <= 0 && BoxBox(Coord.Min(a1, a2), Coord.Max(a1, a2), Coord.Min(b1, b2), Coord.Max(b1, b2), true);
    }

    public static bool SegBox(Coord a, Coord b, Coord boxMin, Coord boxMax)
    {
        return Enter(a, b - a, boxMin, boxMax) <= 1;
    }

    public static bool SegCircle(Coord a, Coord b, Coord center, double radius)
    {
        Coord d = b - a;
        double t = d.IsZero ? 0 : Clamp01((center - a).Dot(d) / d.LengthSqr);
        return (Coord.Lerp(a, b, t) - center).LengthSqr <= radius * radius;
    }

    public static bool BoxBox(Coord aMin, Coord aMax, Coord bMin, Coord bMax, bool inclusive)
    {
        if (inclusive)
        {
            return aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y;
        }
        return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y;
    }

    public static bool PointBox(Coord p, Coord boxMin, Coord boxMax, bool inclusive = false)
    {
        return BoxBox(p, p, boxMin, boxMax, inclusive);
    }

    /// <summary>
    /// The fraction along a1->a2 where it crosses the line b1b2, or -1 when parallel or, for a line
    /// flagged as a segment, outside it.
    /// </summary>
    public static double PointPSeg(Coord a1, Coord a2, Coord b1, Coord b2, bool aIsSegment = false, bool bIsSegment = false)
    {
        Coord da = a2 - a1;
        Coord db = b2 - b1;
        double denominator = Cross(da, db);
        if (denominator == 0)
        {
            return -1;
        }
        double t = Cross(b1 - a1, db) / denominator;
        double s = Cross(b1 - a1, da) / denominator;
        if ((aIsSegment && (t < 0 || t > 1)) || (bIsSegment && (s < 0 || s > 1)))
        {
            return -1;
        }
        return t;
    }

    /// <summary>
    /// The fraction along a->b where it enters the box: 0 when a is inside, 1 on a miss.
    /// </summary>
    public static double PointPBox(Coord a, Coord b, Coord boxMin, Coord boxMax)
    {
        return Math.Min(Enter(a, b - a, boxMin, boxMax), 1.0);
    }

    /// <summary>
    /// The projection of p onto ab as a fraction of ab.
    /// </summary>
    public static double PointProject(Coord p, Coord a, Coord b)
    {
        Coord d = b - a;
        return (p - a).Dot(d) / d.LengthSqr;
    }

    /// <summary>
    /// The signed distance of p from the line ab, positive on the left of a->b.
    /// </summary>
    public static double PointSurface(Coord p, Coord a, Coord b)
    {
        Coord d = b - a;
        return Cross(d, p - a) / d.Length;
    }

    /// <summary>
    /// The foot of the perpendicular from p on the infinite line ab.
    /// </summary>
    public static Coord PointSnapped(Coord p, Coord a, Coord b)
    {
        return Coord.Lerp(a, b, PointProject(p, a, b));
    }

    /// <summary>
    /// Where the infinite lines cross. Parallel lines give false and a1.
    /// </summary>
    public static bool PointOfIntersection(Coord a1, Coord a2, Coord b1, Coord b2, out Coord result)
    {
        Coord da = a2 - a1;
        double denominator = Cross(da, b2 - b1);
        if (denominator == 0)
        {
            result = a1;
            return false;
        }
        result = a1 + da * (Cross(b1 - a1, b2 - b1) / denominator);
        return true;
    }

    /// <summary>
    /// Editor drags: the nearest of the eight compass directions, in whole grid steps.
    /// </summary>
    public static Coord ClampAngle(Coord delta, double grid)
    {
        const double tan22_5 = 0.41421356237309503;
        double ax = Math.Abs(delta.x);
        double ay = Math.Abs(delta.y);
        if (ay < ax * tan22_5)
        {
            return new Coord(delta.x, 0.0).Round(grid);
        }
        if (ax < ay * tan22_5)
        {
            return new Coord(0.0, delta.y).Round(grid);
        }
        double side = Math.Round((ax + ay) * 0.5 / grid) * grid;
        return new Coord(Math.Sign(delta.x) * side, Math.Sign(delta.y) * side);
    }

    /// <summary>
    /// Overlap of two boxes; touching counts.
    /// </summary>
    public static bool Intersect(Rectangle a, Rectangle b)
    {
        return BoxBox(a.A, a.B, b.A, b.B, true);
    }

    public static bool Intersect(Rectangle r, Vector v, double epsilon)
    {
        return SegBox(v.Start, v.End, r.A - epsilon, r.B + epsilon);
    }

    /// <summary>
    /// The fraction of delta at which the moving box first touches v, or -1 if it cannot: when it
    /// does not move toward v's air side or, with segment, when the touch falls outside v by more
    /// than epsilon (as Rectangle.PositionOnVector measures it). The box touches v when its centre
    /// reaches the line that Rectangle.SnapCenterTo snaps it onto, so the sweep and the snap
    /// agree; a point stands in for a line along its direction, as in
    /// PhysicsObject.GetSettlingPoint. A box already past that line gives a negative fraction.
    /// </summary>
    public static double Sweep(Rectangle box, Coord delta, Vector v, bool segment, double epsilon)
    {
        Coord stretch = v.IsPoint ? v.Nonzero : Coord.Zero;
        Coord a = box.SnapCenterTo(v, v.Start - stretch);
        Coord b = box.SnapCenterTo(v, v.End + stretch);
        // How fast the centre's distance from that line changes per whole delta.
        double approach = Cross(b - a, delta) / (b - a).Length;
        if (approach >= 0)
        {
            return -1;
        }
        double t = -PointSurface(box.Center, a, b) / approach;
        if (segment)
        {
            double position = (box + delta * t).PositionOnVector(v);
            if (position < -epsilon || position > 1 + epsilon)
            {
                return -1;
            }
        }
        return t;
    }

    /// <summary>
    /// The fraction of delta at which point p enters the box: 0 when inside, above 1 on a miss.
    /// </summary>
    public static double Sweep(Coord point, Coord delta, Rectangle box)
    {
        return Enter(point, delta, box.A, box.B);
    }

    /// <summary>
    /// Clips the ray p + t·d, t >= 0, against the closed box; infinity when it misses.
    /// </summary>
    private static double Enter(Coord p, Coord d, Coord min, Coord max)
    {
        double enter = 0;
        double exit = double.PositiveInfinity;
        if (!Slab(p.x, d.x, min.x, max.x, ref enter, ref exit) || !Slab(p.y, d.y, min.y, max.y, ref enter, ref exit) || enter > exit)
        {
            return double.PositiveInfinity;
        }
        return enter;
    }

    private static bool Slab(double p, double d, double min, double max, ref double enter, ref double exit)
    {
        if (d == 0)
        {
            return min <= p && p <= max;
        }
        double t1 = (min - p) / d;
        double t2 = (max - p) / d;
        enter = Math.Max(enter, Math.Min(t1, t2));
        exit = Math.Min(exit, Math.Max(t1, t2));
        return true;
    }
}

using System;
using UnityEngine;

/// <summary>
/// A 2-D point or vector in world units (y up), in double precision. The fields are public and
/// named x and y because saved data (serialised segments, BinaryFormatter replays) stores them so.
/// </summary>
[Serializable]
public struct Coord : IEquatable<Coord>
{
    public double x;
    public double y;

    public Coord(double x, double y)
    {
        this.x = x;
        this.y = y;
    }

    // These two only keep new Coord(0, 16) and new Coord(0f, y) from being ambiguous with
    // Coord(Angle, double), since numbers convert to Angle implicitly.
    public Coord(int x, double y) : this((double)x, y)
    {
    }

    public Coord(float x, double y) : this((double)x, y)
    {
    }

    /// <summary>
    /// The unit vector of the angle; exact on multiples of 90 degrees.
    /// </summary>
    public Coord(Angle direction)
    {
        double turns = (double)direction / 180.0;
        x = double.CosPi(turns);
        y = double.SinPi(turns);
    }

    public Coord(Angle direction, double length) : this(direction)
    {
        x *= length;
        y *= length;
    }

    public Coord(Vector2 v) : this((double)v.x, (double)v.y)
    {
    }

    public static Coord Zero => new Coord(0.0, 0.0);
    public static Coord One => new Coord(1.0, 1.0);

    public Vector2 V2 => new Vector2((float)x, (float)y);
    public Vector3 V3 => new Vector3((float)x, (float)y, 0f);

    public double Length => Math.Sqrt(x * x + y * y);
    public double LengthSqr => x * x + y * y;
    public Coord Norm => this / Length;
    public Coord NormOrZero => IsZero ? Zero : Norm;
    public bool IsZero => x == 0 && y == 0;
    public Coord Abs => new Coord(Math.Abs(x), Math.Abs(y));

    /// <summary>
    /// Turned 90 degrees counter-clockwise; on a clockwise solid's edge this points into the air.
    /// </summary>
    public Coord TurnLeft => new Coord(-y, x);
    public Coord TurnRight => new Coord(y, -x);

    public double Dot(Coord c)
    {
        return x * c.x + y * c.y;
    }

    public double Dot(Angle a)
    {
        return Dot(new Coord(a));
    }

    /// <summary>
    /// Radius in direction a of the axis-aligned ellipse whose semi-axes are x and y.
    /// </summary>
    public double Ellipse(Angle a)
    {
        Coord u = new Coord(a);
        double cy = y * u.x;
        double sx = x * u.y;
        return x * y / Math.Sqrt(cy * cy + sx * sx);
    }

    public Coord Floor(double step)
    {
        return new Coord(Math.Floor(x / step) * step, Math.Floor(y / step) * step);
    }

    public Coord Ceiling(double step)
    {
        return new Coord(Math.Ceiling(x / step) * step, Math.Ceiling(y / step) * step);
    }

    public Coord Round(double step)
    {
        return new Coord(Math.Round(x / step) * step, Math.Round(y / step) * step);
    }

    /// <summary>
    /// Parallel or antiparallel: the sine of the angle between the two is below epsilon.
    /// </summary>
    public bool IsParallel(Coord c)
    {
        return Math.Abs(x * c.y - y * c.x) < Calc.epsilon * Length * c.Length;
    }

    public Coord OfLength(double length)
    {
        return Norm * length;
    }

    public Coord ClampRadius(double max)
    {
        return LengthSqr > max * max ? OfLength(max) : this;
    }

    public Coord Project(Coord onto)
    {
        return onto * (Dot(onto) / onto.LengthSqr);
    }

    public static Coord Lerp(Coord a, Coord b, double t)
    {
        return a + (b - a) * t;
    }

    public static Coord Min(Coord a, Coord b)
    {
        return new Coord(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
    }

    public static Coord Max(Coord a, Coord b)
    {
        return new Coord(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
    }

    public static Coord Clamp(Coord v, Coord min, Coord max)
    {
        return Min(Max(v, min), max);
    }

    public static Coord operator +(Coord a, Coord b) => new Coord(a.x + b.x, a.y + b.y);
    public static Coord operator -(Coord a, Coord b) => new Coord(a.x - b.x, a.y - b.y);
    public static Coord operator -(Coord a) => new Coord(-a.x, -a.y);
    public static Coord operator *(Coord a, Coord b) => new Coord(a.x * b.x, a.y * b.y);
    public static Coord operator /(Coord a, Coord b) => new Coord(a.x / b.x, a.y / b.y);
    public static Coord operator *(Coord a, double s) => new Coord(a.x * s, a.y * s);
    public static Coord operator /(Coord a, double s) => new Coord(a.x / s, a.y / s);
    public static Coord operator +(Coord a, double s) => new Coord(a.x + s, a.y + s);
    public static Coord operator -(Coord a, double s) => new Coord(a.x - s, a.y - s);

    /// <summary>
    /// Adding an angle rotates the vector counter-clockwise by it.
    /// </summary>
    public static Coord operator +(Coord a, Angle r)
    {
        Coord u = new Coord(r);
        return new Coord(a.x * u.x - a.y * u.y, a.x * u.y + a.y * u.x);
    }

    // Exact: segment ends are linked by equal coordinates.
    public static bool operator ==(Coord a, Coord b) => a.x == b.x && a.y == b.y;
    public static bool operator !=(Coord a, Coord b) => !(a == b);

    // Conversions both ways; the mixed operators below settle the ties they would otherwise make.
    public static implicit operator Coord(Vector3 v) => new Coord((double)v.x, (double)v.y);
    public static implicit operator Coord(Vector2 v) => new Coord((double)v.x, (double)v.y);
    public static implicit operator Vector2(Coord c) => c.V2;
    public static implicit operator Vector3(Coord c) => c.V3;
    public static bool operator ==(Coord a, Vector2 b) => a.x == b.x && a.y == b.y;
    public static bool operator !=(Coord a, Vector2 b) => !(a == b);
    public static Coord operator +(Coord a, Vector2 b) => new Coord(a.x + b.x, a.y + b.y);
    public static Coord operator -(Coord a, Vector2 b) => new Coord(a.x - b.x, a.y - b.y);
    public static Coord operator +(Vector3 a, Coord b) => new Coord(a.x + b.x, a.y + b.y);

    public bool Equals(Coord o) => this == o;
    public override bool Equals(object o) => o is Coord c && this == c;
    public override int GetHashCode() => HashCode.Combine(x, y);
}

using System;
using UnityEngine;

/// <summary>
/// A direction in degrees, counter-clockwise from +x, always normalised to (-180, 180].
/// </summary>
[Serializable]
public struct Angle : IEquatable<Angle>, IComparable<Angle>
{
    [SerializeField] private double degrees;

    /// <summary>
    /// The four axis directions are exact; the diagonals are the open ranges between them.
    /// </summary>
    public enum Q { Right, UpRight, Up, UpLeft, Left, DownLeft, Down, DownRight }

    public Angle(double degrees)
    {
        degrees %= 360.0;
        if (degrees <= -180.0)
        {
            degrees += 360.0;
        }
        else if (degrees > 180.0)
        {
            degrees -= 360.0;
        }
        this.degrees = degrees;
    }

    public Angle(Coord direction) : this(direction.x, direction.y)
    {
    }

    /// <summary>
    /// The direction of (x, y); exact on the axes, 0 for the zero vector.
    /// </summary>
    public Angle(double x, double y)
    {
        if (y == 0)
        {
            degrees = x < 0 ? 180.0 : 0.0;
        }
        else if (x == 0)
        {
            degrees = y > 0 ? 90.0 : -90.0;
        }
        else
        {
            this = new Angle(Math.Atan2(y, x) * 180.0 / Math.PI);
        }
    }

    public Angle TurnLeft => new Angle(degrees + 90.0);
    public Angle TurnRight => new Angle(degrees - 90.0);
    public Angle Flip => new Angle(degrees + 180.0);
    public bool IsOrtho => degrees % 90.0 == 0;
    public double Tan => double.TanPi(degrees / 180.0);
    public Quaternion Quaternion => Quaternion.Euler(0f, 0f, (float)degrees);

    public Q Quadrant
    {
        get
        {
            if (degrees == 0)
            {
                return Q.Right;
            }
            if (degrees == 90)
            {
                return Q.Up;
            }
            if (degrees == 180)
            {
                return Q.Left;
            }
            if (degrees == -90)
            {
                return Q.Down;
            }
            if (degrees > 90)
            {
                return Q.UpLeft;
            }
            if (degrees > 0)
            {
                return Q.UpRight;
            }
            return degrees > -90 ? Q.DownRight : Q.DownLeft;
        }
    }

    /// <summary>
    /// The cosine of the angle between the two directions.
    /// </summary>
    public double Dot(Angle other)
    {
        return double.CosPi((double)(this - other) / 180.0);
    }

    /// <summary>
    /// Turns from this toward to by the fraction t, the shorter way round.
    /// </summary>
    public Angle Lerp(Angle to, double t)
    {
        return this + (to - this) * t;
    }

    public static Angle operator +(Angle a, Angle b) => new Angle(a.degrees + b.degrees);

    /// <summary>
    /// The signed turn from b to a: negative is a clockwise (right) turn.
    /// </summary>
    public static Angle operator -(Angle a, Angle b) => new Angle(a.degrees - b.degrees);
    public static Angle operator *(Angle a, double s) => new Angle(a.degrees * s);
    public static bool operator ==(Angle a, Angle b) => a.degrees == b.degrees;
    public static bool operator !=(Angle a, Angle b) => a.degrees != b.degrees;

    // Both ways implicit: the game compares angles with numbers and passes numbers as angles.
    public static implicit operator double(Angle a) => a.degrees;
    public static implicit operator Angle(double d) => new Angle(d);

    public int CompareTo(Angle o) => degrees.CompareTo(o.degrees);
    public bool Equals(Angle o) => this == o;
    public override bool Equals(object o) => o is Angle a && this == a;
    public override int GetHashCode() => degrees.GetHashCode();
}

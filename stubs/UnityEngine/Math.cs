// Stand-in for the game engine's math and value types: only the types and members the game's scripts call,
// with the engine's float math (Euler angles applied z, then x, then y; approximate vector equality; clamped lerps).
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace UnityEngine {
  public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color c, float t) { color = c; time = t; } }
  public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float a, float t) { alpha = a; time = t; } }

  // Colour and alpha keys blend linearly and separately; before the first and after the last key the end key holds.
  public class Gradient {
    GradientColorKey[] colors = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
    GradientAlphaKey[] alphas = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

    public GradientColorKey[] colorKeys { get => (GradientColorKey[])colors.Clone(); set => colors = value.OrderBy(k => k.time).ToArray(); }
    public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])alphas.Clone(); set => alphas = value.OrderBy(k => k.time).ToArray(); }

    public Color Evaluate(float t) {
      Color c = colors[colors.Length - 1].color;
      if (t <= colors[0].time) c = colors[0].color;
      else for (int i = 1; i < colors.Length; i++)
        if (t < colors[i].time) { c = Color.Lerp(colors[i - 1].color, colors[i].color, (t - colors[i - 1].time) / (colors[i].time - colors[i - 1].time)); break; }
      c.a = alphas[alphas.Length - 1].alpha;
      if (t <= alphas[0].time) c.a = alphas[0].alpha;
      else for (int i = 1; i < alphas.Length; i++)
        if (t < alphas[i].time) { c.a = Mathf.Lerp(alphas[i - 1].alpha, alphas[i].alpha, (t - alphas[i - 1].time) / (alphas[i].time - alphas[i - 1].time)); break; }
      return c;
    }
  }

  public struct Keyframe { public float time; public float value; public float inTangent; public float outTangent; public Keyframe(float t, float v) { time = t; value = v; inTangent = outTangent = 0; } public Keyframe(float t, float v, float i, float o) { time = t; value = v; inTangent = i; outTangent = o; } }

  // Cubic Hermite between neighbouring keys (out-tangent of the left key, in-tangent of the right one); clamped outside the keys.
  public class AnimationCurve {
    Keyframe[] k = new Keyframe[0];
    public AnimationCurve() {}
    public AnimationCurve(params Keyframe[] k) { keys = k; }
    public Keyframe[] keys { get => (Keyframe[])k.Clone(); set => k = value.OrderBy(x => x.time).ToArray(); }

    public float Evaluate(float t) {
      if (k.Length == 0) return 0;
      if (t <= k[0].time) return k[0].value;
      for (int i = 1; i < k.Length; i++) {
        if (t >= k[i].time) continue;
        Keyframe a = k[i - 1], b = k[i];
        float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
        // Tangent weights play no part here, because Keyframe carries none. Unity evaluates keys
        // in weighted mode along a different curve, so this matches Unity only for unweighted
        // keys.
        return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * dt * b.inTangent;
      }
      return k[k.Length - 1].value;
    }
  }

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => default;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public float sqrMagnitude => x * x + y * y;
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float b) => new Vector2(a.x * b, a.y * b);
    public static Vector2 operator *(float b, Vector2 a) => new Vector2(a.x * b, a.y * b);
    public static Vector2 operator /(Vector2 a, float b) => new Vector2(a.x / b, a.y / b);
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public override bool Equals(object o) => o is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
    public override string ToString() => ToString("F1");
    public string ToString(string f) => "(" + x.ToString(f, CultureInfo.InvariantCulture) + ", " + y.ToString(f, CultureInfo.InvariantCulture) + ")";
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; } public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
    public static Vector3 zero => default;
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public Vector3 normalized { get { float m = magnitude; return m > 1E-05f ? this / m : zero; } }
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
    public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    public static Vector3 Project(Vector3 v, Vector3 n) { float d = Dot(n, n); return d < Mathf.Epsilon ? zero : n * (Dot(v, n) / d); }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float b) => new Vector3(a.x * b, a.y * b, a.z * b);
    public static Vector3 operator *(float b, Vector3 a) => new Vector3(a.x * b, a.y * b, a.z * b);
    public static Vector3 operator /(Vector3 a, float b) => new Vector3(a.x / b, a.y / b, a.z / b);
    public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return Dot(d, d) < 9.99999944E-11f; }
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
    public override string ToString() => "(" + x.ToString("F1", CultureInfo.InvariantCulture) + ", " + y.ToString("F1", CultureInfo.InvariantCulture) + ", " + z.ToString("F1", CultureInfo.InvariantCulture) + ")";
  }

  public struct Quaternion {
    public float x, y, z, w; public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    // Degrees; the rotation about z is applied first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) {
      float h = Mathf.Deg2Rad * 0.5f;
      return new Quaternion(0, MathF.Sin(y * h), 0, MathF.Cos(y * h)) * new Quaternion(MathF.Sin(x * h), 0, 0, MathF.Cos(x * h)) * new Quaternion(0, 0, MathF.Sin(z * h), MathF.Cos(z * h));
    }

    public static Quaternion FromToRotation(Vector3 a, Vector3 b) {
      a = a.normalized; b = b.normalized;
      float d = Vector3.Dot(a, b);
      if (d < -0.999999f) {
        // Opposite directions: half a turn about any axis perpendicular to a.
        Vector3 axis = Cross(Vector3.right, a);
        if (axis.magnitude < 1E-06f) axis = Cross(Vector3.up, a);
        axis = axis.normalized;
        return new Quaternion(axis.x, axis.y, axis.z, 0);
      }
      Vector3 c = Cross(a, b);
      return Normalize(new Quaternion(c.x, c.y, c.z, 1 + d));
    }

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

    // Component-wise along the shorter arc, then normalized.
    public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t) {
      float sb = Dot(a, b) < 0 ? -t : t, sa = 1 - t;
      return Normalize(new Quaternion(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb));
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
      t = Mathf.Clamp01(t);
      float d = Dot(a, b), sign = 1;
      if (d < 0) { d = -d; sign = -1; }
      if (d > 0.9995f) return LerpUnclamped(a, b, t);
      float angle = MathF.Acos(d), s = MathF.Sin(angle);
      float sa = MathF.Sin((1 - t) * angle) / s, sb = sign * MathF.Sin(t * angle) / s;
      return new Quaternion(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion a, Vector3 b) {
      Vector3 u = new Vector3(a.x, a.y, a.z);
      return 2 * Vector3.Dot(u, b) * u + (a.w * a.w - Vector3.Dot(u, u)) * b + 2 * a.w * Cross(u, b);
    }

    /// <summary>
    /// There is no == operator here, so scripts can only compare with Equals, which needs every
    /// component to match exactly. Unity's == instead counts quaternions whose dot product is
    /// within a small epsilon of 1 as equal.
    /// </summary>
    public override bool Equals(object o) => o is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

    static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    static Quaternion Normalize(Quaternion q) {
      float m = MathF.Sqrt(Dot(q, q));
      return m < Mathf.Epsilon ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
    }
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; } public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
    public static Color white => new Color(1, 1, 1);
    public static Color black => new Color(0, 0, 0);
    public static Color red => new Color(1, 0, 0);
    public static Color green => new Color(0, 1, 0);
    public static Color blue => new Color(0, 0, 1);
    public static Color cyan => new Color(0, 1, 1);
    public static Color magenta => new Color(1, 0, 1);
    public static Color Lerp(Color a, Color b, float t) {
      t = Mathf.Clamp01(t);
      return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
    // Hue, saturation and value, each in 0..1.
    public static void RGBToHSV(Color c, out float h, out float s, out float v) {
      float max = MathF.Max(c.r, MathF.Max(c.g, c.b)), d = max - MathF.Min(c.r, MathF.Min(c.g, c.b));
      v = max;
      s = max > 0 ? d / max : 0;
      if (d == 0) h = 0;
      else if (max == c.r) h = (c.g - c.b) / d / 6;
      else if (max == c.g) h = ((c.b - c.r) / d + 2) / 6;
      else h = ((c.r - c.g) / d + 4) / 6;
      if (h < 0) h += 1;
    }
    public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
    public static bool operator ==(Color a, Color b) {
      float dr = a.r - b.r, dg = a.g - b.g, db = a.b - b.b, da = a.a - b.a;
      return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
    }
    public static bool operator !=(Color a, Color b) => !(a == b);
    public override bool Equals(object o) => o is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
    public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
  }

  public struct Matrix4x4 {
    System.Numerics.Matrix4x4 m;
    public float this[int row, int column] { get => m[row, column]; set => m[row, column] = value; }
    // Translation, then rotation, then scale: the columns are the scaled, rotated axes and the position.
    public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s) {
      Vector3[] columns = { q * new Vector3(s.x, 0, 0), q * new Vector3(0, s.y, 0), q * new Vector3(0, 0, s.z), p };
      Matrix4x4 r = default;
      for (int j = 0; j < 4; j++) { r[0, j] = columns[j].x; r[1, j] = columns[j].y; r[2, j] = columns[j].z; }
      r[3, 3] = 1;
      return r;
    }
  }

  public struct Rect {
    public Rect(float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; } public Rect(Vector2 p, Vector2 s) { x = p.x; y = p.y; width = s.x; height = s.y; }
    public float x, y, width, height;
    public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
    public Vector2 center { get => new Vector2(x + width / 2, y + height / 2); set { x = value.x - width / 2; y = value.y - height / 2; } }
  }

  public struct Bounds { Vector3 center, size; public Bounds(Vector3 c, Vector3 s) { center = c; size = s; } }

  // The project's layer names (fixed).
  public struct LayerMask {
    public static int NameToLayer(string n) => n switch { "Default" => 0, "TransparentFX" => 1, "Ignore Raycast" => 2, "Water" => 4, "UI" => 5, "Background" => 8, _ => -1 };
  }

  public struct Resolution { public int width { get; set; } public int height { get; set; } }

  public static class Mathf {
    public const float PI = 3.14159274F; public const float Deg2Rad = 0.0174532924F; public const float Rad2Deg = 57.29578F; public static readonly float Epsilon = float.Epsilon;
    public static float Abs(float f) => MathF.Abs(f);
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Tan(float f) => MathF.Tan(f);
    public static float Atan(float f) => MathF.Atan(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Floor(float f) => MathF.Floor(f);
    public static float Ceil(float f) => MathF.Ceiling(f);
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Clamp(float v, float a, float b) => v < a ? a : v > b ? b : v;
    public static int Clamp(int v, int a, int b) => v < a ? a : v > b ? b : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
  }

  // One generator with a fixed seed, so runs repeat.
  public static class Random {
    static readonly System.Random rng = new System.Random(12345);
    /// <summary>
    /// Draws from [0, 1), so 1 never comes out, unlike Unity, whose Random.value can return both 0
    /// and 1.
    /// </summary>
    public static float value => (float)rng.NextDouble();
    public static Vector2 insideUnitCircle { get { float a = value * 2 * Mathf.PI, r = MathF.Sqrt(value); return new Vector2(r * MathF.Cos(a), r * MathF.Sin(a)); } }
    public static Vector3 onUnitSphere { get { float z = value * 2 - 1, a = value * 2 * Mathf.PI, r = MathF.Sqrt(1 - z * z); return new Vector3(r * MathF.Cos(a), r * MathF.Sin(a), z); } }
    public static Quaternion rotationUniform { get {
      float u = value, a = value * 2 * Mathf.PI, b = value * 2 * Mathf.PI, p = MathF.Sqrt(1 - u), q = MathF.Sqrt(u);
      return new Quaternion(p * MathF.Sin(a), p * MathF.Cos(a), q * MathF.Sin(b), q * MathF.Cos(b));
    } }
    /// <summary>
    /// For a &lt; b the result lies in [a, b) and never equals b, unlike Unity's float Range, which
    /// can return either end.
    /// </summary>
    public static float Range(float a, float b) => a + (b - a) * value;
    // [a, b); with a > b the result lies in (b, a]; with a == b it is a.
    public static int Range(int a, int b) => a < b ? a + rng.Next(b - a) : a - rng.Next(a - b);
  }
}

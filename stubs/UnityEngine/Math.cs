// A plain stand-in for Unity's math types (not Unity): vectors, quaternions in Unity's Euler order (Z, X, Y),
// colours and Mathf, with only the members that the game calls.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new(0, 0);
        public static Vector2 one => new(1, 1);
        public static Vector2 right => new(1, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector2 Scale(Vector2 a, Vector2 b) => new(a.x * b.x, a.y * b.y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);

        /// <summary>
        /// Any index other than 0 or 1 reads and writes z here, where Unity throws
        /// IndexOutOfRangeException for indices outside 0 to 2.
        /// </summary>
        public float this[int i]
        {
            get => i == 0 ? x : i == 1 ? y : z;
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Min(Vector3 a, Vector3 b) => new(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 ClampMagnitude(Vector3 v, float maxLength) => v.magnitude > maxLength ? v.normalized * maxLength : v;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = target - current;
            return d.magnitude <= maxDistanceDelta ? target : current + d.normalized * maxDistanceDelta;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => Dot(a - b, a - b) < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public record struct Vector4(float x, float y, float z, float w);

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new(0, 0, 0, 1);

        /// <summary>
        /// This is private and uses the axis as given, where Unity's public Quaternion.AngleAxis
        /// normalizes the axis. Euler only passes unit axes.
        /// </summary>
        static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            float half = degrees * MathF.PI / 360;
            axis *= MathF.Sin(half);
            return new(axis.x, axis.y, axis.z, MathF.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

        public Vector3 eulerAngles
        {
            get
            {
                static float Degrees(float radians) => (radians * 180 / MathF.PI + 360) % 360;
                return new(Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
                    Degrees(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
                    Degrees(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            return 2 * Vector3.Dot(u, v) * u + (q.w * q.w - Vector3.Dot(u, u)) * v + 2 * q.w * Vector3.Cross(u, v);
        }
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color red => new(1, 0, 0);
        public static Color blue => new(0, 0, 1);
        public static Color white => new(1, 1, 1);
        public static implicit operator Vector4(Color c) => new(c.r, c.g, c.b, c.a);
    }

    public static class Mathf
    {
        /// <summary>
        /// Math.Clamp throws ArgumentException when min is greater than max, where Unity's
        /// Mathf.Clamp returns a value without throwing.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Abs(float f) => MathF.Abs(f);
    }
}

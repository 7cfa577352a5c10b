// Stands in for the Unity engine, which can't run here: vectors, quaternions, colours and Mathf,
// handing the math on to System.Numerics.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 back { get { return new Vector3(0, 0, -1); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }

        public static implicit operator N.Vector3(Vector3 v) { return new N.Vector3(v.x, v.y, v.z); }
        public static implicit operator Vector3(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return N.Vector3.Add(a, b); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return N.Vector3.Subtract(a, b); }
        public static Vector3 operator *(Vector3 a, float d) { return (N.Vector3)a * d; }
        public static Vector3 operator *(float d, Vector3 a) { return (N.Vector3)a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return (N.Vector3)a / d; }
        /// <summary>
        /// Compares the components exactly. Unity's == also counts vectors as equal when they
        /// differ by a tiny amount, so vectors that match only after rounding are unequal in this
        /// stub.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return ((N.Vector3)a).Equals(b); }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && this == v; }
        public override int GetHashCode() { return ((N.Vector3)this).GetHashCode(); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return N.Vector3.Lerp(a, b, Mathf.Clamp01(t)); }

        public static float Angle(Vector3 from, Vector3 to)
        {
            // Here a zero-length vector normalizes to NaN, so the angle comes out NaN, where Unity
            // returns 0.
            float d = N.Vector3.Dot(N.Vector3.Normalize(from), N.Vector3.Normalize(to));
            return (float)(Math.Acos(Math.Clamp(d, -1f, 1f)) * 180 / Math.PI);
        }

        /// <summary>The angle from one vector to the other, negative where it turns against the axis.</summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            float sign = N.Vector3.Dot(N.Vector3.Cross(from, to), axis) < 0 ? -1 : 1;
            return Angle(from, to) * sign;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static implicit operator N.Quaternion(Quaternion q) { return new N.Quaternion(q.x, q.y, q.z, q.w); }
        public static implicit operator Quaternion(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

        /// <summary>Applies b first, then a, as the engine does.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) { return N.Quaternion.Concatenate(b, a); }
        public static Vector3 operator *(Quaternion q, Vector3 v) { return N.Vector3.Transform(v, q); }

        public static Quaternion Inverse(Quaternion q) { return N.Quaternion.Inverse(q); }

        public static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            return N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), degrees * (float)Math.PI / 180);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return N.Quaternion.Lerp(a, b, Mathf.Clamp01(t)); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "rgba({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a);
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public static class Mathf
    {
        /// <summary>
        /// Math.Clamp throws ArgumentException when min is greater than max; Unity's Mathf.Clamp
        /// does not throw in that case.
        /// </summary>
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static int Clamp(int value, int min, int max) { return Math.Clamp(value, min, max); }
        public static float Clamp01(float value) { return Math.Clamp(value, 0, 1); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Round(float f) { return MathF.Round(f); }
        public static int RoundToInt(float f) { return (int)MathF.Round(f); }
    }
}

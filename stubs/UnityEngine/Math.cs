// Stand-in for the Unity engine (UnityEngine), not the engine: the vector, rotation, colour and
// number types that src/ and example/ call. Left-handed coordinates (x right, y up, z forward),
// angles in degrees; the arithmetic is handed on to System.Numerics.
using System;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(Numerics.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal Numerics.Vector3 N => new Numerics.Vector3(x, y, z);

        public static Vector3 zero => default;
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => N.Length();
        internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.N - b.N);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.N * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.N * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.N / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.N * b.N);
        internal static Vector3 Unscale(Vector3 a, Vector3 b) => new Vector3(a.N / b.N);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Numerics.Vector3.Lerp(a.N, b.N, Math.Clamp(t, 0f, 1f)));

        /// <summary>Turns the direction and blends the length; a zero vector has no direction, so it lerps.</summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            float la = a.magnitude, lb = b.magnitude;
            if (la == 0 || lb == 0) return Lerp(a, b, t);
            var turn = Numerics.Quaternion.Slerp(Numerics.Quaternion.Identity, Quaternion.FromTo(a.N / la, b.N / lb), t);
            return new Vector3(Numerics.Vector3.Transform(a.N / la, turn) * (la + (lb - la) * t));
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        const float Rad = MathF.PI / 180f;

        Quaternion(Numerics.Quaternion q) { x = q.X; y = q.Y; z = q.Z; w = q.W; }
        Numerics.Quaternion N => new Numerics.Quaternion(x, y, z, w);

        public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

        /// <summary>Turns about z first, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z) => new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * Rad, x * Rad, z * Rad));

        /// <summary>The angles that Euler takes, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                var m = Numerics.Matrix4x4.CreateFromQuaternion(N);
                return new Vector3(Degrees(MathF.Asin(Math.Clamp(-m.M32, -1f, 1f))), Degrees(MathF.Atan2(m.M31, m.M33)), Degrees(MathF.Atan2(m.M12, m.M22)));
            }
        }

        static float Degrees(float radians) => (radians / Rad % 360f + 360f) % 360f;

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(Numerics.Quaternion.Lerp(a.N, b.N, Math.Clamp(t, 0f, 1f)));
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(Numerics.Quaternion.Slerp(a.N, b.N, Math.Clamp(t, 0f, 1f)));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.N * b.N);
        public static Vector3 operator *(Quaternion q, Vector3 v) => new Vector3(Numerics.Vector3.Transform(v.N, q.N));

        internal static Quaternion Inverse(Quaternion q) => new Quaternion(Numerics.Quaternion.Inverse(q.N));
        internal static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis.N), angle * Rad));

        /// <summary>Forward (local +z) along the given direction, up kept near world up.</summary>
        internal static Quaternion LookRotation(Vector3 forward)
        {
            var f = Numerics.Vector3.Normalize(forward.N);
            var r = Numerics.Vector3.Normalize(Numerics.Vector3.Cross(Numerics.Vector3.UnitY, f));
            var u = Numerics.Vector3.Cross(f, r);
            return new Quaternion(Numerics.Quaternion.CreateFromRotationMatrix(new Numerics.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
        }

        /// <summary>The shortest turn from one unit vector to another.</summary>
        internal static Numerics.Quaternion FromTo(Numerics.Vector3 from, Numerics.Vector3 to)
        {
            var axis = Numerics.Vector3.Cross(from, to);
            float angle = MathF.Acos(Math.Clamp(Numerics.Vector3.Dot(from, to), -1f, 1f));
            return axis.LengthSquared() < 1e-12f ? Numerics.Quaternion.Identity : Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis), angle);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    /// <summary>One generator with a fixed seed, so a run repeats.</summary>
    public static class Random
    {
        /// <summary>
        /// Unity starts its generator from a different seed on each run unless Random.InitState is
        /// called; this stub has no InitState, so the sequence cannot be reseeded.
        /// </summary>
        static readonly System.Random generator = new System.Random(1);

        /// <summary>Leaves out max.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);

        /// <summary>Takes in max.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)(generator.Next() / (double)(int.MaxValue - 1));

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}

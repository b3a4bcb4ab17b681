// Stand-in for Unity's UnityEngine module: the maths types, Random and MonoBehaviour that the
// plug-in uses, with real maths and a seedable Random; no engine behind them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only the maths types, Random and MonoBehaviour that the plug-in uses are imitated.
    /// MonoBehaviour is an empty class, so no engine callback such as Awake or Update ever runs on
    /// it. KeyCode holds only None, whereas Unity lists every key.
    /// </summary>
    public class MonoBehaviour { }

    public enum KeyCode { None = 0 }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1E-05f ? this / magnitude : zero;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

        /// <summary>Turns a toward b through the angle between them and lerps the length.</summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            float la = a.magnitude, lb = b.magnitude;
            if (la < 1E-05f || lb < 1E-05f)
                return a + (b - a) * t;
            Vector3 na = a * (1f / la), nb = b * (1f / lb);
            float dot = Mathf.Clamp(na.x * nb.x + na.y * nb.y + na.z * nb.z, -1f, 1f);
            Vector3 ortho = nb - na * dot;
            if (ortho.magnitude < 1E-05f)
                return a + (b - a) * t;
            float angle = (float)Math.Acos(dot) * t;
            Vector3 dir = na * (float)Math.Cos(angle) + ortho * (1f / ortho.magnitude) * (float)Math.Sin(angle);
            return dir * Mathf.Lerp(la, lb, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1f, 1f, 1f);
        public static Color black => new(0f, 0f, 0f);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public override string ToString() => $"RGBA({r:0.000}, {g:0.000}, {b:0.000}, {a:0.000})";
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    }

    public static class Random
    {
        private static System.Random rng = new();
        public static void InitState(int seed) => rng = new System.Random(seed);
        /// <summary>
        /// NextDouble never returns 1, while Unity's Random.value can return 1.0. InitState seeds
        /// System.Random, so a given seed produces a different sequence from Unity's.
        /// </summary>
        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        /// <summary>max is exclusive, as in Unity.</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }
}

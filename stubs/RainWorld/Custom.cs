// Stand-in for the game's RWCustom helpers: tile vectors and the angle, direction and colour maths
// the plug-in calls (angles in degrees, 0 pointing up, as the game draws them).
using System;
using UnityEngine;

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int x, int y) { this.x = x; this.y = y; }
        public Vector2 ToVector2() => new(x, y);
    }

    public static class Custom
    {
        public static Vector2 DegToVec(float deg) => new((float)Math.Sin(deg * Math.PI / 180.0), (float)Math.Cos(deg * Math.PI / 180.0));
        public static float AimFromOneVectorToAnother(Vector2 p1, Vector2 p2) => (float)(Math.Atan2(p2.x - p1.x, p2.y - p1.y) * 180.0 / Math.PI);
        public static Vector2 DirVec(Vector2 p1, Vector2 p2) => (p2 - p1).normalized;
        public static Vector2 RNV() => DegToVec(UnityEngine.Random.value * 360f);

        public static Color HSL2RGB(float h, float s, float l)
        {
            if (s == 0f)
                return new Color(l, l, l);
            float q = l < 0.5f ? l * (1f + s) : l + s - l * s, p = 2f * l - q;
            return new Color(Hue(p, q, h + 1f / 3f), Hue(p, q, h), Hue(p, q, h - 1f / 3f));
        }

        private static float Hue(float p, float q, float t)
        {
            t = t < 0f ? t + 1f : t > 1f ? t - 1f : t;
            if (t < 1f / 6f) return p + (q - p) * 6f * t;
            if (t < 0.5f) return q;
            if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
            return p;
        }
    }
}

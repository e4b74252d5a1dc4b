// A stand-in for the Unity engine: vectors, rotations, maths, random numbers, colours and gradients.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);

        public void Normalize() => this = magnitude > 1e-5f ? this * (1 / magnitude) : default;

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, Vector2 b) => new(a.x * b.x, a.y * b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        // Equal when closer than 1e-5, as in Unity.
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);

        /// <summary>
        /// Equals compares within 1e-5, the same as ==, whereas Unity's Vector2.Equals(object)
        /// compares the components exactly.
        /// </summary>
        public override bool Equals(object other) => other is Vector2 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal static Vector3 Add(Vector3 a, Vector3 b, float k = 1) => new(a.x + b.x * k, a.y + b.y * k, a.z + b.z * k);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = Add(target, current, -1);
            var length = MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            if (length <= maxDistanceDelta || length == 0) return target;
            var k = maxDistanceDelta / length;
            return new(current.x + d.x * k, current.y + d.y * k, current.z + d.z * k);
        }

        /// <summary>
        /// Prints only x and y, by going through Vector2, where Unity's Vector3 prints all three
        /// components.
        /// </summary>
        public override string ToString() => ((Vector2)this).ToString();
    }

    public struct Quaternion
    {
        internal float z;

        public static Quaternion identity => default;

        // Only the rotation about z, the one a 2D game turns by, is kept.
        public static Quaternion Euler(float x, float y, float z) => new() { z = z };

        /// <summary>
        /// Prints the z angle in degrees, while Unity prints the four quaternion components.
        /// </summary>
        public override string ToString() => z.ToString("0.#", CultureInfo.InvariantCulture) + "°";
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180f / MathF.PI;

        /// <summary>
        /// Math.Clamp throws ArgumentException when min is greater than max; Unity's Mathf.Clamp
        /// does not throw.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        /// <summary>
        /// NextDouble stays below 1, so the maximum is in practice never returned, while Unity's
        /// float Range is inclusive at both ends; nothing here seeds it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)System.Random.Shared.NextDouble() * (maxInclusive - minInclusive);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new(1, 1, 1);
        public static Color red => new(1, 0, 0);
        public static Color maroon => new(0.5f, 0, 0);
        public static Color burlywood => new(0.871f, 0.722f, 0.529f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.000}, {1:0.000}, {2:0.000}, {3:0.000})", r, g, b, a);
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        GradientColorKey[] _colorKeys = { new(Color.white, 0), new(Color.white, 1) };
        GradientAlphaKey[] _alphaKeys = { new(1, 0), new(1, 1) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])_colorKeys.Clone(); set => _colorKeys = (GradientColorKey[])value.Clone(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])_alphaKeys.Clone(); set => _alphaKeys = (GradientAlphaKey[])value.Clone(); }

        /// <summary>Blends the colour keys and the alpha keys on either side of the time.</summary>
        public Color Evaluate(float time)
        {
            var color = Blend(_colorKeys.Select(k => (k.time, k.color)), time);
            color.a = Blend(_alphaKeys.Select(k => (k.time, new Color(k.alpha, 0, 0))), time).r;
            return color;
        }

        static Color Blend(System.Collections.Generic.IEnumerable<(float time, Color color)> keys, float t)
        {
            var sorted = keys.OrderBy(k => k.time).ToArray();
            if (t <= sorted[0].time) return sorted[0].color;
            for (int i = 1; i < sorted.Length; i++)
                if (t <= sorted[i].time)
                    return Color.Lerp(sorted[i - 1].color, sorted[i].color, (t - sorted[i - 1].time) / (sorted[i].time - sorted[i - 1].time));
            return sorted[^1].color;
        }
    }
}

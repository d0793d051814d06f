// Stand-in for UnityEngine's Mathf and Random (engine, not rebuilt): float math helpers, gradient noise, a seeded random source.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Abs(float f) => MathF.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Round(float f) => MathF.Round(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;

        public static bool Approximately(float a, float b) =>
            Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), float.Epsilon * 8f);

        // Two-dimensional gradient noise: each lattice corner gets a pseudo-random gradient from an integer hash,
        // the corner contributions are blended with a quintic fade. Gives 0.5 on lattice points, roughly 0..1 elsewhere.
        public static float PerlinNoise(float x, float y)
        {
            // Values differ from Unity's Mathf.PerlinNoise for the same input, so anything tuned
            // to the engine's noise pattern will look different here.
            var x0 = FloorToInt(x);
            var y0 = FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            float u = Fade(fx), v = Fade(fy);
            var bottom = Lerp(Corner(x0, y0, fx, fy), Corner(x0 + 1, y0, fx - 1f, fy), u);
            var top = Lerp(Corner(x0, y0 + 1, fx, fy - 1f), Corner(x0 + 1, y0 + 1, fx - 1f, fy - 1f), u);
            return 0.5f + 0.5f * Lerp(bottom, top, v);
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        private static float Corner(int ix, int iy, float dx, float dy)
        {
            var h = unchecked((uint)ix * 0x8DA6B343u ^ (uint)iy * 0xD8163841u);
            h ^= h >> 15;
            h = unchecked(h * 0x2C1B3C6Du);
            h ^= h >> 12;
            switch (h & 7)
            {
                case 0: return dx + dy;
                case 1: return -dx + dy;
                case 2: return dx - dy;
                case 3: return -dx - dy;
                case 4: return dx;
                case 5: return -dx;
                case 6: return dy;
                default: return -dy;
            }
        }
    }

    public static class Random
    {
        /// <summary>
        /// No InitState or state is exposed, unlike Unity's Random, so a sequence cannot be
        /// restarted from a seed.
        /// </summary>
        private static System.Random _random = new System.Random();

        // 0..1 with both ends included.
        public static float value => (float)(_random.Next() / (double)(int.MaxValue - 1));

        // Float range includes both ends; it also works with min > max.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Int range excludes max; min == max gives min; with min > max the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive < maxExclusive
                ? _random.Next(minInclusive, maxExclusive)
                : maxExclusive + 1 + _random.Next(0, minInclusive - maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                var angle = (float)(_random.NextDouble() * 2d * Math.PI);
                var radius = MathF.Sqrt((float)_random.NextDouble());
                return new Vector2(MathF.Cos(angle) * radius, MathF.Sin(angle) * radius);
            }
        }
    }
}

// Stand-in for the Tokyo framework's math helpers (outside library, rebuilt): ease types and formulas, remap, circle-rectangle test.
using System;
using UnityEngine;

namespace Tokyo.Math
{
    // Both spellings that the game names are kept; Linear is 0, the default.
    public enum EaseType
    {
        Linear,
        linear,
        None,
        SmoothStep,
        InCirc,
        OutQuad,
        OutCubic,
        OutExpo,
        InOutCubic,
        InOutExpo,
        EaseInQuad,
        EaseInCubic,
        EaseOutQuad,
        EaseOutCubic,
        EaseOutQuart,
        EaseOutQuint
    }

    public static class TokyoEasings
    {
        // t is clamped to 0..1; every ease maps 0 to 0 and 1 to 1.
        public static float Ease(float t, EaseType easeType)
        {
            t = MathF.Min(MathF.Max(t, 0f), 1f);
            switch (easeType)
            {
                case EaseType.SmoothStep:
                    return t * t * (3f - 2f * t);
                case EaseType.InCirc:
                    return 1f - MathF.Sqrt(1f - t * t);
                case EaseType.EaseInQuad:
                    return t * t;
                case EaseType.EaseInCubic:
                    return t * t * t;
                case EaseType.OutQuad:
                case EaseType.EaseOutQuad:
                    return 1f - MathF.Pow(1f - t, 2f);
                case EaseType.OutCubic:
                case EaseType.EaseOutCubic:
                    return 1f - MathF.Pow(1f - t, 3f);
                case EaseType.EaseOutQuart:
                    return 1f - MathF.Pow(1f - t, 4f);
                case EaseType.EaseOutQuint:
                    return 1f - MathF.Pow(1f - t, 5f);
                case EaseType.OutExpo:
                    return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case EaseType.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow(2f - 2f * t, 3f) / 2f;
                case EaseType.InOutExpo:
                    if (t <= 0f || t >= 1f) return t;
                    return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, 10f - 20f * t)) / 2f;
                default:
                    return t;
            }
        }
    }

    public static class TokyoMath
    {
        // Maps value from the range from1..to1 onto from2..to2, unclamped.
        public static float Remap(float value, float from1, float to1, float from2, float to2)
        {
            return from2 + (value - from1) * (to2 - from2) / (to1 - from1);
        }
    }
}

namespace Tokyo.Math.Collisions
{
    public static class TokyoCollisions
    {
        // True when the circle touches or overlaps the rectangle: the rectangle's point nearest the centre is within the radius.
        public static bool CircleRectangle(Vector2 center, float radius, Rect rect)
        {
            return CircleBox(center, radius, rect.x, rect.y, rect.x + rect.width, rect.y + rect.height);
        }

        public static bool CircleRectangle(Vector2 center, float radius, Bounds bounds)
        {
            return CircleBox(center, radius, bounds.min.x, bounds.min.y, bounds.max.x, bounds.max.y);
        }

        private static bool CircleBox(Vector2 center, float radius, float xMin, float yMin, float xMax, float yMax)
        {
            float dx = center.x - MathF.Min(MathF.Max(center.x, MathF.Min(xMin, xMax)), MathF.Max(xMin, xMax));
            float dy = center.y - MathF.Min(MathF.Max(center.y, MathF.Min(yMin, yMax)), MathF.Max(yMin, yMax));
            return dx * dx + dy * dy <= radius * radius;
        }
    }
}

/*
 * Shapes and trims two-point link splines. UpdateTangents reads points 0 and 1 and sets the sample
 * rate from their separation. It gives both points horizontal tangents of equal length, writes the
 * points back in world space and rebuilds the spline. GetClipRangeByOffset turns a length to cut
 * off into a clip range that is the same at both ends.
 */
using Dreamteck.Splines;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.Graph
{
    public static class SplineHelper
    {
        public static void UpdateTangents(SplineComputer computer)
        {
            SplinePoint p0 = computer.GetPoint(0);
            SplinePoint p1 = computer.GetPoint(1);

            Vector2 projectionDistance = GetProjectionDistance(p0, p1);
            SetSampleRate(computer, p0, p1, projectionDistance);

            // The length is half of the larger gap, clamped to between 0.5 and 70. For example, a
            // gap of (8, 3) gives 4, and a gap of (0.2, 0.4) is raised to 0.5.
            float tangentLength = Mathf.Clamp(Mathf.Max(projectionDistance.x, projectionDistance.y) * 0.5f, 0.5f, 70);
            // Both handles are horizontal, so the curve leaves and enters each point level.
            Vector3 leftTangent = new Vector3(p0.position.x - tangentLength, p0.position.y, p0.position.z);
            Vector3 rightTangent = new Vector3(p0.position.x + tangentLength, p0.position.y, p0.position.z);
            Vector3 leftTangentEnd = new Vector3(p1.position.x - tangentLength, p1.position.y, p1.position.z);
            Vector3 rightTangentEnd = new Vector3(p1.position.x + tangentLength, p1.position.y, p1.position.z);

            p0.SetTangentPosition(leftTangent);
            p0.SetTangent2Position(rightTangent);
            p1.SetTangentPosition(leftTangentEnd);
            p1.SetTangent2Position(rightTangentEnd);

            computer.SetPoint(0, p0, SplineComputer.Space.World);
            computer.SetPoint(1, p1, SplineComputer.Space.World);
            computer.RebuildImmediate();
        }

        private static Vector2 GetProjectionDistance(SplinePoint p0, SplinePoint p1)
        {
            float dx = Mathf.Max(p0.position.x, p1.position.x) - Mathf.Min(p0.position.x, p1.position.x);
            float dy = Mathf.Max(p0.position.y, p1.position.y) - Mathf.Min(p0.position.y, p1.position.y);
            return new Vector2(dx, dy);
        }

        private static void SetSampleRate(SplineComputer computer, SplinePoint p0, SplinePoint p1, Vector2 projectionDistance)
        {
            float dy = projectionDistance.y;
            // Only a backward horizontal gap counts, meaning the start lies to the right of the
            // end. A link running left to right adds just its vertical gap. For example, dx 6 and
            // dy 9 make a sum of 15, which maps from 0–30 onto 10–200 as a rate of 105.
            float dx = p0.position.x - p1.position.x;
            if (dx < 0)
                dx = 0;

            computer.sampleRate = (int)TokyoMath.Remap(dx + dy, 0, 30, 10, 200);
        }

        public static Vector2 GetClipRangeByOffset(float fullLength, float offset)
        {
            // Example: a length of 10 with an offset of 1 gives 0.9 and the range (0.05, 0.95). At
            // or below the offset, including a length of zero, the value clamps to 0 and gives the
            // empty range (0.5, 0.5).
            float clipLength = Mathf.Clamp01((fullLength - offset) / fullLength);
            float x = (1f - clipLength) / 2;
            return new Vector2(x, 1f - x);
        }
    }
}

// Replacement for Dreamteck Splines' PolygonColliderGenerator (working): fills its PolygonCollider2D with a band of width size along the clipped spline.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>
    /// The outline runs along one side from clipFrom to clipTo and back along the other, size/2 off the
    /// curve on each side, with one pair of points per spline sample in the clip range.
    /// </summary>
    public class PolygonColliderGenerator : SplineUser
    {
        public float size = 1f;

        public override void RebuildImmediate()
        {
            var computer = spline;
            var polygon = GetComponent<PolygonCollider2D>();
            if (computer == null || polygon == null)
            {
                return;
            }

            var count = Math.Max(2, (int)Math.Ceiling((clipTo - clipFrom) * (computer.SampleCount - 1)) + 1);
            var points = new Vector2[count * 2];
            for (int i = 0; i < count; i++)
            {
                var sample = computer.Evaluate(clipFrom + (clipTo - clipFrom) * i / (count - 1));
                var side = sample.right * (size / 2);
                points[i] = polygon.transform.InverseTransformPoint(sample.position + side);
                points[count * 2 - 1 - i] = polygon.transform.InverseTransformPoint(sample.position - side);
            }
            polygon.points = points;
        }
    }
}

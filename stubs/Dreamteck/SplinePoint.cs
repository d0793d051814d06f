// Replacement for Dreamteck Splines' SplinePoint and SplineSample (working): a control point with Bezier handles, and an evaluated spot on a spline.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    [Serializable]
    public struct SplinePoint
    {
        public Vector3 position;
        public Vector3 tangent;
        public Vector3 tangent2;

        public SplinePoint(Vector3 position)
        {
            this.position = tangent = tangent2 = position;
        }

        /// <summary>
        /// Moves the point and both handles with it.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            var delta = pos - position;
            position = pos;
            tangent += delta;
            tangent2 += delta;
        }

        public void SetTangentPosition(Vector3 pos)
        {
            tangent = pos;
        }

        public void SetTangent2Position(Vector3 pos)
        {
            tangent2 = pos;
        }
    }

    /// <summary>
    /// Splines lie in the XY plane with their up (normal) along +Z, so right is forward turned a quarter
    /// counter-clockwise and rotation looks along forward with +Z up.
    /// </summary>
    public struct SplineSample
    {
        public Vector3 position;
        public Vector3 forward;
        public double percent;

        public Vector3 right => new Vector3(-forward.y, forward.x, 0).normalized;

        public Quaternion rotation =>
            Quaternion.Euler(0, 0, (float)(Math.Atan2(forward.y, forward.x) * 180 / Math.PI)) * Quaternion.Euler(0, 90, 90);
    }
}

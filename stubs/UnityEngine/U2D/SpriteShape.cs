// Stand-in for UnityEngine.U2D's SpriteShapeController, Spline and SpriteShapeRenderer (engine, not rebuilt): control points held as state.
using System;
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteShapeController : MonoBehaviour
    {
        [SerializeField] private Spline _spline = new Spline();

        public Spline spline => _spline;
    }

    public class SpriteShapeRenderer : Renderer
    {
        public Color color = Color.white;
    }

    [Serializable]
    public class Spline
    {
        [SerializeField] private List<ControlPoint> _points = new List<ControlPoint>();

        public int GetPointCount()
        {
            return _points.Count;
        }

        /// <summary>
        /// Accepts any point here; Unity's Spline throws an ArgumentException when the point is too
        /// close to a neighbour.
        /// </summary>
        public void InsertPointAt(int index, Vector3 point)
        {
            _points.Insert(index, new ControlPoint { position = point });
        }

        public void SetPosition(int index, Vector3 point)
        {
            var p = _points[index];
            p.position = point;
            _points[index] = p;
        }

        public void SetLeftTangent(int index, Vector3 tangent)
        {
            var p = _points[index];
            p.leftTangent = tangent;
            _points[index] = p;
        }

        public void SetRightTangent(int index, Vector3 tangent)
        {
            var p = _points[index];
            p.rightTangent = tangent;
            _points[index] = p;
        }

        [Serializable]
        private struct ControlPoint
        {
            public Vector3 position;
            public Vector3 leftTangent;
            public Vector3 rightTangent;
        }
    }
}

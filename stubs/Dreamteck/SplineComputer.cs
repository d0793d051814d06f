// Replacement for Dreamteck Splines' SplineComputer (working): cubic Bezier through the points, sampled, evaluated by distance, projected, measured.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>
    /// Segment i runs from point i through its tangent2 and point i+1's tangent to point i+1. Percent is
    /// the share of the length travelled, so 0.5 is the middle of the curve by distance. Points are
    /// kept in world space.
    /// </summary>
    public class SplineComputer : MonoBehaviour
    {
        public enum Space
        {
            World,
            Local
        }

        [SerializeField] private SplinePoint[] _points = new SplinePoint[0];
        [SerializeField] private int _sampleRate = 10;

        private readonly List<SplineUser> _users = new List<SplineUser>();
        private bool _dirty = true;
        private Vector3[] _samples = new Vector3[0];
        private double[] _params = new double[0];
        private float[] _distances = new float[0];

        public int sampleRate
        {
            get => _sampleRate;
            set { _sampleRate = value; _dirty = true; }
        }

        internal int SampleCount
        {
            get { Sample(); return _samples.Length; }
        }

        /// <summary>
        /// Dreamteck's GetPoint also takes a Space argument for local results; this stub always
        /// returns points in world space.
        /// </summary>
        public SplinePoint GetPoint(int index)
        {
            return _points[index];
        }

        public SplinePoint[] GetPoints()
        {
            return (SplinePoint[])_points.Clone();
        }

        public void SetPoint(int index, SplinePoint point, Space setSpace = Space.World)
        {
            _points[index] = ToWorld(point, setSpace);
            _dirty = true;
        }

        public void SetPoints(SplinePoint[] points, Space setSpace = Space.World)
        {
            _points = Array.ConvertAll(points, p => ToWorld(p, setSpace));
            // Here a change only marks the samples stale, and users rebuild only on
            // RebuildImmediate, whereas Dreamteck rebuilds a changed spline's users on its own
            // update.
            _dirty = true;
        }

        /// <summary>
        /// Resamples now and rebuilds every enabled user of this spline.
        /// </summary>
        public void RebuildImmediate()
        {
            _dirty = true;
            Sample();
            foreach (var user in _users.ToArray())
            {
                if (user != null)
                {
                    user.RebuildImmediate();
                }
            }
        }

        public float CalculateLength(double from = 0.0, double to = 1.0)
        {
            Sample();
            var length = _distances.Length > 0 ? _distances[_distances.Length - 1] : 0f;
            return (float)((Clamp01(to) - Clamp01(from)) * length);
        }

        /// <summary>
        /// Dreamteck's default sampling spreads percent by the curve's parameter, not by distance,
        /// and offers Travel to turn a distance into a percent.
        /// </summary>
        public SplineSample Evaluate(double percent)
        {
            Sample();
            percent = Clamp01(percent);
            var n = _samples.Length;
            if (n == 0)
            {
                return new SplineSample { position = transform.position, forward = Vector3.right, percent = percent };
            }

            var target = (float)(percent * _distances[n - 1]);
            var i = Array.BinarySearch(_distances, target);
            i = i >= 0 ? i : Math.Max(0, ~i - 1);
            while (i > 0 && _distances[i - 1] >= target) i--;
            var u = _params[i];
            if (i < n - 1 && _distances[i + 1] > _distances[i])
            {
                u += (_params[i + 1] - _params[i]) * (target - _distances[i]) / (_distances[i + 1] - _distances[i]);
            }

            var last = Math.Max(_points.Length - 1, 0);
            var forward = PointAt(Math.Min(u + 1e-3, last)) - PointAt(Math.Max(u - 1e-3, 0));
            if (forward.sqrMagnitude < 1e-12f)
            {
                forward = _samples[n - 1] - _samples[0];
            }
            return new SplineSample
            {
                position = PointAt(u),
                forward = forward.sqrMagnitude < 1e-12f ? Vector3.right : forward.normalized,
                percent = percent
            };
        }

        /// <summary>
        /// The nearest spot of the sampled curve to the given point.
        /// </summary>
        public SplineSample Project(Vector3 point)
        {
            Sample();
            var n = _samples.Length;
            var length = n > 0 ? _distances[n - 1] : 0f;
            if (n < 2 || length <= 0)
            {
                return Evaluate(0);
            }

            double best = double.MaxValue, bestDistance = 0;
            for (int i = 0; i < n - 1; i++)
            {
                var a = _samples[i];
                var e = _samples[i + 1] - a;
                var lenSq = e.sqrMagnitude;
                var t = lenSq > 0 ? Math.Clamp(Vector3.Dot(point - a, e) / lenSq, 0f, 1f) : 0f;
                var d = (a + e * t - point).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    bestDistance = _distances[i] + (_distances[i + 1] - _distances[i]) * t;
                }
            }
            return Evaluate(bestDistance / length);
        }

        internal void AddUser(SplineUser user)
        {
            if (!_users.Contains(user))
            {
                _users.Add(user);
            }
        }

        internal void RemoveUser(SplineUser user)
        {
            _users.Remove(user);
        }

        private SplinePoint ToWorld(SplinePoint p, Space space)
        {
            if (space == Space.Local)
            {
                p.position = transform.TransformPoint(p.position);
                p.tangent = transform.TransformPoint(p.tangent);
                p.tangent2 = transform.TransformPoint(p.tangent2);
            }
            return p;
        }

        private void Sample()
        {
            if (!_dirty)
            {
                return;
            }
            _dirty = false;
            var segments = Math.Max(_points.Length - 1, 0);
            var rate = Math.Max(_sampleRate, 1);
            var n = _points.Length == 0 ? 0 : segments * rate + 1;
            _samples = new Vector3[n];
            _params = new double[n];
            _distances = new float[n];
            for (int i = 0; i < n; i++)
            {
                _params[i] = (double)i / rate;
                _samples[i] = PointAt(_params[i]);
                _distances[i] = i == 0 ? 0 : _distances[i - 1] + Vector3.Distance(_samples[i - 1], _samples[i]);
            }
        }

        private Vector3 PointAt(double u)
        {
            if (_points.Length < 2)
            {
                return _points.Length == 1 ? _points[0].position : transform.position;
            }
            var i = Math.Min((int)u, _points.Length - 2);
            var t = (float)(u - i);
            var s = 1 - t;
            var a = _points[i];
            var b = _points[i + 1];
            return a.position * (s * s * s) + a.tangent2 * (3 * s * s * t) + b.tangent * (3 * s * t * t) + b.position * (t * t * t);
        }

        private static double Clamp01(double value)
        {
            return Math.Clamp(value, 0.0, 1.0);
        }
    }
}

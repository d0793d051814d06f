// Replacement for Dreamteck Splines' SplineFollower (working): moves its transform along the spline at followSpeed world units per second.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>
    /// Moves forward from its percent each Update while follow is on, in scaled time, stopping at the end
    /// and raising onEndReached once on arrival. Only the position is applied to the transform.
    /// </summary>
    public class SplineFollower : SplineUser
    {
        public bool follow = true;
        public float followSpeed = 1f;

        public event Action<double> onEndReached;

        private double _percent;
        private SplineSample _result;

        public SplineSample result => _result;

        public double GetPercent()
        {
            return _percent;
        }

        public void SetPercent(double percent)
        {
            _percent = Math.Clamp(percent, 0.0, 1.0);
            RebuildImmediate();
        }

        public override void RebuildImmediate()
        {
            if (spline == null)
            {
                return;
            }
            _result = spline.Evaluate(_percent);
            transform.position = _result.position;
        }

        private void Update()
        {
            if (!follow || spline == null || _percent >= 1)
            {
                return;
            }
            var length = spline.CalculateLength();
            _percent = length > 0 ? Math.Min(1.0, _percent + followSpeed * Time.deltaTime / length) : 1.0;
            RebuildImmediate();
            if (_percent >= 1)
            {
                onEndReached?.Invoke(_percent);
            }
        }
    }
}

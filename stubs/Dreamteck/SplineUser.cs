// Replacement for Dreamteck Splines' SplineUser, SplineRenderer, PathGenerator and ColorModifier (working): clip range and rebuild on spline changes; renderers hold state only.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>
    /// Uses the assigned SplineComputer, or the one on its own GameObject. Enabled users are rebuilt when
    /// their spline is rebuilt, and once when enabled.
    /// </summary>
    public class SplineUser : MonoBehaviour
    {
        [SerializeField] private SplineComputer _spline;

        public double clipFrom = 0.0;
        public double clipTo = 1.0;

        public SplineComputer spline
        {
            get => _spline != null ? _spline : _spline = GetComponent<SplineComputer>();
            set
            {
                if (_spline != null) _spline.RemoveUser(this);
                _spline = value;
                if (_spline != null && enabled && gameObject.activeInHierarchy) _spline.AddUser(this);
            }
        }

        public void SetClipRange(double from, double to)
        {
            clipFrom = Math.Clamp(from, 0.0, 1.0);
            clipTo = Math.Clamp(to, clipFrom, 1.0);
        }

        public virtual void RebuildImmediate() { }

        protected virtual void OnEnable()
        {
            if (spline != null)
            {
                spline.AddUser(this);
                RebuildImmediate();
            }
        }

        protected virtual void OnDisable()
        {
            if (_spline != null)
            {
                _spline.RemoveUser(this);
            }
        }
    }

    public class SplineRenderer : SplineUser
    {
    }

    public class PathGenerator : SplineUser
    {
        public float size = 1f;
        public ColorModifier colorModifier = new ColorModifier();
    }

    /// <summary>
    /// Colour keys over percent ranges of the path: full effect from centerStart to centerEnd of each
    /// key's start..end span.
    /// </summary>
    [Serializable]
    public class ColorModifier
    {
        public ColorKey[] keys = new ColorKey[0];

        public ColorKey[] GetKeys()
        {
            return keys;
        }

        public void SetKeys(ColorKey[] newKeys)
        {
            keys = newKeys;
        }

        [Serializable]
        public class ColorKey
        {
            public Color color = Color.white;
            public float start;
            public float end = 1f;
            public float centerStart = 0.25f;
            public float centerEnd = 0.75f;
        }
    }
}

// Stand-in for UnityEngine's BoxCollider2D, PolygonCollider2D, CompositeCollider2D, Rigidbody2D and ContactFilter2D (engine, not rebuilt): shapes and filters.
using System.Collections.Generic;

namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;

        public Vector2 size
        {
            get => _size;
            set { _size = value; _shapeVersion++; }
        }

        protected override void BuildShape(List<Vector2[]> parts)
        {
            float x = _size.x / 2, y = _size.y / 2;
            parts.Add(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) });
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] _points = new Vector2[0];

        public Vector2[] points
        {
            get => (Vector2[])_points.Clone();
            set { _points = value ?? new Vector2[0]; _shapeVersion++; }
        }

        protected override void BuildShape(List<Vector2[]> parts)
        {
            Physics2D.Triangulate(_points, parts);
        }
    }

    /// <summary>
    /// Its shape is the union of the colliders on its GameObject that are marked usedByComposite.
    /// </summary>
    public class CompositeCollider2D : Collider2D
    {
        private readonly List<Physics2D.Part> _parts = new List<Physics2D.Part>();

        /// <summary>
        /// Empty here because WorldParts gathers the parts again on every call; in Unity this
        /// rebuilds the composite's stored geometry.
        /// </summary>
        public void GenerateGeometry() { }

        /// <summary>
        /// Parts are only concatenated, so overlapping pieces stay separate, whereas Unity merges
        /// them into one outline or polygon geometry.
        /// </summary>
        internal override List<Physics2D.Part> WorldParts()
        {
            _parts.Clear();
            foreach (var c in GetComponentsInChildren<Collider2D>())
            {
                if (c != this && c.usedByComposite && c.enabled && c.gameObject == gameObject)
                {
                    _parts.AddRange(c.WorldParts());
                }
            }
            Physics2D.Bound(_parts, out Min, out Max);
            return _parts;
        }
    }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }

        internal bool Accepts(Collider2D c)
        {
            return (useTriggers || !c.isTrigger) && (!useLayerMask || (layerMask.value & (1 << c.gameObject.layer)) != 0);
        }
    }
}

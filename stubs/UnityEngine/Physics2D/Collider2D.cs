// Stand-in for UnityEngine's Collider2D (engine, not rebuilt): world shape from the transform as convex parts, bounds, live registry.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> Live = new List<Collider2D>();
        private static int _serialCounter;

        public bool isTrigger;
        public bool usedByComposite;
        [SerializeField] private Vector2 _offset;

        internal readonly int Serial = ++_serialCounter;
        internal Vector2 Min, Max;
        protected int _shapeVersion;
        private readonly List<Vector2[]> _local = new List<Vector2[]>();
        private readonly List<Physics2D.Part> _world = new List<Physics2D.Part>();
        private int _cachedVersion = -1;
        private Vector2 _o, _ex, _ey;

        public Vector2 offset
        {
            get => _offset;
            set { _offset = value; _shapeVersion++; }
        }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                var z = transform.position.z;
                if (WorldParts().Count == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                return new Bounds(new Vector3((Min.x + Max.x) / 2, (Min.y + Max.y) / 2, z), new Vector3(Max.x - Min.x, Max.y - Min.y, 0));
            }
        }

        internal bool InWorld
        {
            get
            {
                if (this == null || !enabled || !gameObject.activeInHierarchy || usedByComposite)
                {
                    return false;
                }
                var body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        protected virtual int ShapeVersion => _shapeVersion;

        protected virtual void BuildShape(List<Vector2[]> parts) { }

        /// <summary>
        /// Parts in world space, rebuilt when the shape or the transform's mapping of the plane changed.
        /// </summary>
        internal virtual List<Physics2D.Part> WorldParts()
        {
            var t = transform;
            Vector2 o = t.TransformPoint(Vector3.zero);
            Vector2 ex = (Vector2)t.TransformPoint(Vector3.right) - o;
            Vector2 ey = (Vector2)t.TransformPoint(Vector3.up) - o;
            if (ShapeVersion == _cachedVersion && o.Equals(_o) && ex.Equals(_ex) && ey.Equals(_ey))
            {
                return _world;
            }

            _cachedVersion = ShapeVersion;
            _o = o;
            _ex = ex;
            _ey = ey;
            _local.Clear();
            BuildShape(_local);
            _world.Clear();
            foreach (var poly in _local)
            {
                var w = new Vector2[poly.Length];
                for (int i = 0; i < poly.Length; i++)
                {
                    var p = poly[i] + _offset;
                    w[i] = o + ex * p.x + ey * p.y;
                }
                _world.Add(new Physics2D.Part(w));
            }
            Physics2D.Bound(_world, out Min, out Max);
            return _world;
        }

        protected void OnEnable()
        {
            if (!Live.Contains(this))
            {
                Live.Add(this);
            }
            Physics2D.EnsureRunner();
        }

        protected void OnDisable()
        {
            Live.Remove(this);
        }
    }
}

// Stand-in for UnityEngine's Rect, Bounds and BoundsInt (engine, not rebuilt): axis-aligned rectangles and boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        /// <summary>
        /// With a negative width this takes the smaller edge, unlike Unity, where xMin is always x
        /// and xMax is x + width; the y pair differs the same way.
        /// </summary>
        public float xMin => Math.Min(x, x + width);
        public float xMax => Math.Max(x, x + width);
        public float yMin => Math.Min(y, y + height);
        public float yMax => Math.Max(y, y + height);
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size
        {
            get => extents * 2f;
            set => extents = value * 0.5f;
        }

        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Intersects(Bounds other) =>
            min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y &&
            min.z <= other.max.z && max.z >= other.min.z;

        public Vector3 ClosestPoint(Vector3 point)
        {
            var lo = min;
            var hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }
    }

    public struct BoundsInt
    {
        public Vector3Int position;
        public Vector3Int size;

        public BoundsInt(Vector3Int position, Vector3Int size)
        {
            this.position = position;
            this.size = size;
        }

        public Vector3Int min => position;
        public Vector3Int max => position + size;

        // Every cell from min (inclusive) to max (exclusive), x fastest, then y, then z.
        public IEnumerable<Vector3Int> allPositionsWithin
        {
            get
            {
                var lo = min;
                var hi = max;
                for (var z = lo.z; z < hi.z; z++)
                    for (var y = lo.y; y < hi.y; y++)
                        for (var x = lo.x; x < hi.x; x++)
                            yield return new Vector3Int(x, y, z);
            }
        }
    }
}

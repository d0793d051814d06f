// Stand-in for UnityEngine.Tilemaps' Tilemap, TileBase, Tile and TilemapRenderer (engine, not rebuilt): a cell dictionary on a rectangular grid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    public class TilemapRenderer : Renderer
    {
    }

    /// <summary>
    /// Cells are cellSize apart in the transform's local space, cell (0, 0) spanning local (0, 0) to cellSize.
    /// </summary>
    public class Tilemap : Behaviour
    {
        private readonly Dictionary<Vector3Int, TileBase> _tiles = new Dictionary<Vector3Int, TileBase>();
        [SerializeField] private Vector3 _cellSize = new Vector3(1, 1, 0);

        internal int Version;
        internal IEnumerable<Vector3Int> Cells => _tiles.Keys;

        /// <summary>
        /// Settable on the tilemap itself in this stub; in Unity a Tilemap's cellSize is read-only
        /// and comes from its parent Grid.
        /// </summary>
        public Vector3 cellSize
        {
            get => _cellSize;
            set { _cellSize = value; Version++; }
        }

        /// <summary>
        /// Recomputed tight around the occupied cells on each read in this stub; Unity's cellBounds
        /// does not shrink when tiles are removed until CompressBounds is called.
        /// </summary>
        public BoundsInt cellBounds
        {
            get
            {
                if (_tiles.Count == 0)
                {
                    return new BoundsInt(Vector3Int.zero, Vector3Int.zero);
                }
                var min = new Vector3Int(_tiles.Keys.Min(c => c.x), _tiles.Keys.Min(c => c.y), _tiles.Keys.Min(c => c.z));
                var max = new Vector3Int(_tiles.Keys.Max(c => c.x), _tiles.Keys.Max(c => c.y), _tiles.Keys.Max(c => c.z));
                return new BoundsInt(min, new Vector3Int(max.x - min.x + 1, max.y - min.y + 1, max.z - min.z + 1));
            }
        }

        public Vector3Int size => cellBounds.size;

        public Bounds localBounds
        {
            get
            {
                var b = cellBounds;
                var min = CellToLocal(b.min);
                var max = CellToLocal(b.max);
                return new Bounds(new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, 0), new Vector3(max.x - min.x, max.y - min.y, 0));
            }
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) _tiles.Remove(position);
            else _tiles[position] = tile;
            Version++;
        }

        public void SetTiles(Vector3Int[] positionArray, TileBase[] tileArray)
        {
            for (int i = 0; i < positionArray.Length; i++)
            {
                SetTile(positionArray[i], tileArray[i]);
            }
        }

        public TileBase GetTile(Vector3Int position)
        {
            return _tiles.TryGetValue(position, out var tile) && tile != null ? tile : null;
        }

        public bool HasTile(Vector3Int position)
        {
            return GetTile(position) != null;
        }

        public void ClearAllTiles()
        {
            _tiles.Clear();
            Version++;
        }

        /// <summary>
        /// Number of different tile assets in use, as Unity counts it.
        /// </summary>
        public int GetUsedTilesCount()
        {
            return _tiles.Values.Where(t => t != null).Distinct().Count();
        }

        internal Vector3 CellToLocal(Vector3Int cell)
        {
            return new Vector3(cell.x * _cellSize.x, cell.y * _cellSize.y, cell.z * _cellSize.z);
        }

        public Vector3 GetCellCenterWorld(Vector3Int cell)
        {
            var local = CellToLocal(cell);
            return transform.TransformPoint(new Vector3(local.x + _cellSize.x / 2, local.y + _cellSize.y / 2, local.z));
        }

        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            var local = transform.InverseTransformPoint(worldPosition);
            return new Vector3Int((int)Math.Floor(local.x / _cellSize.x), (int)Math.Floor(local.y / _cellSize.y),
                (int)(_cellSize.z > 0 ? Math.Floor(local.z / _cellSize.z) : Math.Round(local.z)));
        }

        public Vector3 WorldToLocal(Vector3 worldPosition)
        {
            return transform.InverseTransformPoint(worldPosition);
        }
    }
}

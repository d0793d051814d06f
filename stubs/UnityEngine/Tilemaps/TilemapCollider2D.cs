// Stand-in for UnityEngine.Tilemaps' TilemapCollider2D (engine, not rebuilt): one cell box per occupied tile of its GameObject's Tilemap.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TilemapCollider2D : Collider2D
    {
        private Tilemap _tilemap;

        private Tilemap Map => _tilemap != null ? _tilemap : _tilemap = GetComponent<Tilemap>();

        /// <summary>
        /// Empty here; Unity applies pending tile changes to the collider now, this stub rebuilds
        /// on Version.
        /// </summary>
        public void ProcessTilemapChanges() { }

        protected override int ShapeVersion => base.ShapeVersion + (Map != null ? Map.Version : 0);

        protected override void BuildShape(List<Vector2[]> parts)
        {
            if (Map == null) return;
            var size = Map.cellSize;
            foreach (var cell in Map.Cells)
            {
                Vector2 p = Map.CellToLocal(cell);
                parts.Add(new[] { p, new Vector2(p.x + size.x, p.y), new Vector2(p.x + size.x, p.y + size.y), new Vector2(p.x, p.y + size.y) });
            }
        }
    }
}

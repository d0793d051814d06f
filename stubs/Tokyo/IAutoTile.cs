// Stand-in for the Tokyo framework's auto tile marker (outside library, rebuilt): tiles that pick their look from their neighbours.
using UnityEngine.Tilemaps;

namespace Tokyo
{
    public interface IAutoTile
    {
        // A tilemap is auto-tiled when any tile placed on it is an auto tile.
        static bool IsAutoTile(Tilemap tilemap)
        {
            if (tilemap == null) return false;

            foreach (var position in tilemap.cellBounds.allPositionsWithin)
            {
                if (tilemap.GetTile(position) is IAutoTile) return true;
            }

            return false;
        }
    }
}

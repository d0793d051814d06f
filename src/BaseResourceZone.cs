/*
 * Holds a resource zone as a main tilemap plus two optional decorative tilemaps derived from it,
 * and keeps its colliders and those layers in step with tile edits. Each add or remove writes the
 * main tilemap and refreshes the tilemap and composite colliders. It then recomputes the level-one
 * layer from the main tilemap, and the level-two layer from level one, around the edited cell.
 * Tiles are removed only in renovated zones. Saving collects every occupied cell; loading refills
 * the main tilemap, and callers then refresh colliders and build the nested layers in separate
 * calls.
 */
using System.Collections.Generic;
using System.Linq;
using Tokyo.AttributeControl;
using UnityEngine;
using UnityEngine.Tilemaps;

public class BaseResourceZone : BaseGraphEntity
{
    [SerializeField] protected ResourceZoneDataSO _config;
    [SerializeField] private Tilemap _tilemap;
    [SerializeField] private TilemapCollider2D _tilemapCollider;
    [SerializeField] private CompositeCollider2D _compositeCollider;
    [SerializeField] private Tilemap _levelOneTilemap;
    [SerializeField] private Tilemap _levelTwoTilemap;

    private Vector3Int _checkNeighborsPos;

    public ResourceZoneDataSO Config => _config;
    public Tilemap Tilemap => _tilemap;
    public Collider2D Collider => _tilemapCollider;

    /// <summary>
    /// Overrides the base Awake with an empty body, so whatever the base class does there is
    /// skipped for zones.
    /// </summary>
    protected override void Awake(){}

    public void UpdateColliderGeometry()
    {
        // The tilemap collider must apply pending tile changes before the composite rebuilds,
        // otherwise the composite merges the old shapes.
        _tilemapCollider.ProcessTilemapChanges();
        _compositeCollider.GenerateGeometry();
    }

    public void AddSingleTile(Vector3Int pos)
    {
        // Unlike removal, adding is not gated by the renovation flag.
        _tilemap.SetTile(pos, Config.TileBase);
        UpdateColliderGeometry();
        UpdateSingleNestedTilemaps(pos);
    }

    public void RemoveSingleTile(Vector3Int pos)
    {
        if (!_config.IsRenovated)
        {
            return;
        }
        
        _tilemap.SetTile(pos, null);
        UpdateColliderGeometry();
        UpdateSingleNestedTilemaps(pos);
    }

    public void RemoveTiles(List<Vector3Int> poses)
    {
        if (!_config.IsRenovated)
        {
            return;
        }
        
        // Nested layers are updated per tile, but the collider is rebuilt once after the loop
        // rather than per tile as in RemoveSingleTile.
        foreach (Vector3Int position  in poses)
        {
            _tilemap.SetTile(position, null);
            UpdateSingleNestedTilemaps(position);
        }

        UpdateColliderGeometry();
    }

    private void UpdateSingleNestedTilemaps(Vector3Int pos)
    {
        List<Vector3Int> tilesPosToUpdate = new List<Vector3Int>();
        List<TileBase> tilesToUpdate = new List<TileBase>();
        
        // Level one uses a 3x3 window around the edited cell with the default cut of 0.5. Level
        // two then reads the freshly written level one over a 5x5 window with a cut of 0.44, so
        // these two steps must stay in this order.
        CalcNestedTilemap(pos, _tilemap, ref tilesPosToUpdate, ref tilesToUpdate, 1);
        UpdateNestedTilemap(_levelOneTilemap, ref tilesPosToUpdate, ref tilesToUpdate);
        
        CalcNestedTilemap(pos, _levelOneTilemap, ref tilesPosToUpdate, ref tilesToUpdate, 2, 0.44f);
        UpdateNestedTilemap(_levelTwoTilemap, ref tilesPosToUpdate, ref tilesToUpdate);

    }

    /// <summary>
    /// Appends one position and one tile for each cell of the (2 * selectorScale + 1) square around
    /// pos, so both lists stay the same length for SetTiles. A cell gets NestedTileBase only when
    /// all nine cells of its 3x3 block exist in the parent and the Perlin sample is at most
    /// cutLimit; otherwise it gets null, which clears it. The result depends only on the cell and
    /// the parent, so a cell gets the same tile in any window.
    /// </summary>
    private void CalcNestedTilemap(Vector3Int pos, Tilemap parentTileMap, ref List<Vector3Int> tilesPosToUpdate, ref List<TileBase> tilesToUpdate, int selectorScale, float cutLimit = 0.5f)
    {
        if (parentTileMap == null)
        {
            return;
        }
        
        Vector3Int cellPos = pos;
        
        for (int i = -selectorScale; i <= selectorScale; i++)
        {
            for (int j = -selectorScale; j <= selectorScale; j++)
            {
                cellPos.x += i;
                cellPos.y += j;

                tilesPosToUpdate.Add(cellPos);
            
                // CheckNeighbors returns true on a gap, so this is true only when the full 3x3
                // block is filled.
                bool hasNeighborTile = !CheckNeighbors(parentTileMap, cellPos);
                if (hasNeighborTile)
                {
                    // Example: cell (9, 5) samples noise at about (0.529, 0.294).
                    // Mathf.PerlinNoise is deterministic, so the pattern does not shift between
                    // edits.
                    hasNeighborTile = !(Mathf.PerlinNoise(cellPos.x / 17f, cellPos.y / 17f) > cutLimit);
                }
            
                TileBase tile = hasNeighborTile ? Config.NestedTileBase : default;
                tilesToUpdate.Add(tile);

                // Resets the offsets so the next iteration starts from pos again instead of
                // accumulating them.
                cellPos = pos;
            }
        }
    }

    private void UpdateNestedTilemap(Tilemap tilemap, ref List<Vector3Int> tilesPosToUpdate, ref List<TileBase> tilesToUpdate)
    {
        if (tilemap == null)
        {
            return;
        }
        
        // Clearing after the write lets the same two lists be reused for the next level.
        tilemap.SetTiles(tilesPosToUpdate.ToArray(), tilesToUpdate.ToArray());
        tilesPosToUpdate.Clear();
        tilesToUpdate.Clear();
    }

    public void ClearAllNestedTiles()
    {
        if (_levelOneTilemap != null)
        {
            _levelOneTilemap.ClearAllTiles();
        }
        if (_levelTwoTilemap != null)
        {
            _levelTwoTilemap.ClearAllTiles();
        }
    }
    
    /// <summary>
    /// Returns true as soon as any of the nine cells around and including originTilePos is empty in
    /// originTileMap, and false when all nine hold tiles. The field is reused as scratch space for
    /// each probe.
    /// </summary>
    private bool CheckNeighbors(Tilemap originTileMap, Vector3Int originTilePos)
    {
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                _checkNeighborsPos = originTilePos;
                _checkNeighborsPos.x += i;
                _checkNeighborsPos.y += j;
                if (!originTileMap.HasTile(_checkNeighborsPos))
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    public ResourceZoneSaveSchema ToSaveSchema()
    {
        // A zone with zero renovation time produces no save entry, and neither does a zone with no
        // tiles.
        if (_config.RenovationTime == 0f)
        {
            return null;
        }
        
        ResourceZoneSaveSchema schema = new ResourceZoneSaveSchema();
        // Scans every cell inside the tilemap's bounds and keeps only the occupied ones.
        foreach (Vector3Int pos in _tilemap.cellBounds.allPositionsWithin)
        {
            if (_tilemap.HasTile(pos))
            {
                schema.Tiles.Add(new Vector3IntSaveSchema(pos));
            }
        }

        if (schema.Tiles.Count == 0)
        {
            return null;
        }
        
        schema.ID = _config.ID;

        return schema;
    }

    public void ApplySave(ResourceZoneSaveSchema saveSchema)
    {
        if (saveSchema == null)
        {
            return;
        }
        
        Vector3Int[] savedTiles = saveSchema.Tiles.Select(saveTile => saveTile.ToVector3Int()).ToArray();
        
        SpawnTilemapFromSave(savedTiles);
    }
    
    private void SpawnTilemapFromSave(Vector3Int[] savedTiles)
    {
        GenerateTiles(savedTiles);
    }

    private void GenerateTiles(Vector3Int[] savedTiles)
    {
        // Replaces the whole main tilemap; colliders and nested layers are not touched here.
        _tilemap.ClearAllTiles();
        
        TileBase[] tiles = new TileBase[savedTiles.Length];
        System.Array.Fill(tiles, Config.TileBase);
        
        _tilemap.SetTiles(savedTiles, tiles);
    }

    public void UpdateColliderAfterLoad()
    {
        UpdateColliderGeometry();
        // Enables the collider only after its geometry matches the loaded tiles.
        _tilemapCollider.enabled = true;
    }

    public void GenerateNestedTiles(Vector3Int[] savedTiles)
    {
        ClearAllNestedTiles();
        
        List<Vector3Int> tilesPosToUpdate = new List<Vector3Int>();
        List<TileBase> tilesToUpdate = new List<TileBase>();
        
        // All windows for all saved tiles go into one batch per level. Overlapping windows add
        // duplicate positions, but these carry identical tiles because the parent tilemap does not
        // change while they are computed.
        foreach (Vector3Int pos in savedTiles)
        {
            CalcNestedTilemap(pos, _tilemap, ref tilesPosToUpdate, ref tilesToUpdate, 1);
        }
        UpdateNestedTilemap(_levelOneTilemap, ref tilesPosToUpdate, ref tilesToUpdate);
        
        foreach (Vector3Int pos in savedTiles)
        {
            CalcNestedTilemap(pos, _levelOneTilemap, ref tilesPosToUpdate, ref tilesToUpdate, 2, 0.44f);
        }
        UpdateNestedTilemap(_levelTwoTilemap, ref tilesPosToUpdate, ref tilesToUpdate);
    }
}

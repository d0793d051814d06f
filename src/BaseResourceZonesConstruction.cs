/*
 * Scans a square of cells around the node on its source resource zone's tilemap, marking each cell
 * reachable or not and whether it holds a tile, and uses that scan to filter recipes, pick the
 * tile to harvest and plant new tiles. The buffer is allocated in Init and rewritten in place on
 * activation, before each production start, after each renovation and after the node returns to
 * its last empty position. The query helpers all skip unreachable cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScriptableObjects.ConstructionData;
using ScriptableObjects.ResourceZone;
using Tokyo;
using UnityEngine;

public class BaseResourceZonesConstruction : BaseRadiusedConstruction
{
    /// <summary>
    /// One scanned cell: its tilemap position, whether it is excluded, whether the tilemap has a
    /// tile there, and its Perlin value used for ordering.
    /// </summary>
    public class ResourceZoneRadiusTile
    {
        public Vector3Int Position;
        public bool IsUnreachable = false;
        public bool HasTile = false;
        public float NoiseFactor = 0f;
    }

    private List<BaseNode> _inRadiusNodes = new List<BaseNode>();
    private ResourceZoneManager _resourceZoneManager;
    /// <summary>
    /// Holds _sideRadiusSize squared entries, created once in Init and overwritten in place by each
    /// scan.
    /// </summary>
    private ResourceZoneRadiusTile[] _inRadiusTiles;
    private Collider2D[] _inRadiusResourceZonesColliders;

    private int _sideRadiusSize;
    private int _resourceTilesSpawnRow;

    public BaseResourceZone SourceResourceZone { get; private set; }
    /// <summary>
    /// Null when no reachable cell holds a tile; WorldTargetTilePos needs it set.
    /// </summary>
    public ResourceZoneRadiusTile CurrentResourceTile;

    public Vector3 WorldTargetTilePos => SourceResourceZone.Tilemap.GetCellCenterWorld(CurrentResourceTile.Position);

    private bool HasAvailableResources => HasTiles(i => i.HasTile);
    private bool HasEmptyResourcesTile => HasTiles(i => !i.HasTile);
    /// <summary>
    /// Reads the configured recipes, not a filtered list.
    /// </summary>
    private bool HasRenovationRecipes => Config.Recipes.Any(i => i.IsRenovation);

    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        _resourceZoneManager = ServiceLocator.Current.Get<ResourceZoneManager>();
        base.Init(config, baseNode);
        
        SourceResourceZone = _resourceZoneManager.GetResourceZoneByType(Config.SourceResourceZone);
        // The square is four wider than the influence diameter: diameter 6 gives a side of 10, so
        // 100 cells.
        _sideRadiusSize = Mathf.CeilToInt(Config.InfluenceDiameter + 4);
        _inRadiusTiles = new ResourceZoneRadiusTile[_sideRadiusSize * _sideRadiusSize];
        _inRadiusResourceZonesColliders = new Collider2D[_resourceZoneManager.ResourceZones.Count];

        for (int i = 0; i < _inRadiusTiles.Length; i++)
        {
            _inRadiusTiles[i] = new ResourceZoneRadiusTile();
        }
    }


    public override void Activate()
    {
        base.Activate();
        
        UpdateResourceZoneInRadius();
    }

    protected override void OnNodeBackToLastEmptyPositionComplete(BaseNode baseNode)
    {
        UpdateResourceZoneInRadius();
        ResortInRadiusTiles();
        base.OnNodeBackToLastEmptyPositionComplete(baseNode);
    }

    public void UpdateResourceZoneInRadius()
    {
        // Offsets run from minus half the side to half the side less one, around the center cell
        // plus CELL_SIZE; with side 10, x = 0 gives -5 and x = 9 gives 4.
        var squareOffset = new Vector3(_sideRadiusSize / 2f, _sideRadiusSize / 2f);
        var worldRadiusCenter = BaseNode.Center;
        var centerOfRadiusWorldPositionToCell =
            SourceResourceZone.Tilemap.WorldToCell(worldRadiusCenter);
        var tilemapSize = SourceResourceZone.Tilemap.size;
        
        MBSingleton<GraphManager>.Instance()
            .GetNodesInRadius(worldRadiusCenter, Config.InfluenceDiameter, ref _inRadiusNodes);
        _resourceZoneManager.GetOverlappedResourceZones(worldRadiusCenter, Config.InfluenceDiameter,
            ref _inRadiusResourceZonesColliders);

        Vector3 posOffset = new Vector3();
        var tileIndex = 0;
        for (var x = 0; x < _sideRadiusSize; x++)
        {
            for (var y = 0; y < _sideRadiusSize; y++)
            {
                posOffset.x = x;
                posOffset.y = y;
                
                Vector3 cellCenter = centerOfRadiusWorldPositionToCell +
                                     _resourceZoneManager.CELL_SIZE + posOffset - squareOffset;
                Bounds cellBounds = new Bounds(cellCenter, _resourceZoneManager.CELL_SIZE);
                
                Vector3Int cellPosition = SourceResourceZone.Tilemap.WorldToCell(cellCenter);
                
                Vector3 closestPointToRadiusCenter = cellBounds.ClosestPoint(centerOfRadiusWorldPositionToCell);
                
                ResourceZoneRadiusTile radiusTile = _inRadiusTiles[tileIndex];
                radiusTile.Position = cellPosition;
                // Each entry is reset here, so exclusions from an earlier scan do not carry over.
                radiusTile.IsUnreachable = false;
                
                if (SourceResourceZone.Config.IsRenovated)
                {
                    // Only renovated zones refresh NoiseFactor; elsewhere it keeps its last value.
                    radiusTile.NoiseFactor =
                        Mathf.PerlinNoise(cellCenter.x / tilemapSize.x, cellCenter.y / tilemapSize.y);
                }
                

                // Three exclusion checks run in order, and each is skipped once a cell is
                // excluded: the cell's closest point lies beyond InfluenceRadius minus 0.5, the
                // zone manager reports the cell occupied, or a node in range overlaps it.
                if (!radiusTile.IsUnreachable && Vector3.Distance(worldRadiusCenter, closestPointToRadiusCenter) >
                    Config.InfluenceRadius - 0.5f)
                {
                    radiusTile.IsUnreachable = true;
                }

                if (!radiusTile.IsUnreachable && !_resourceZoneManager.IsCellIsEmpty(SourceResourceZone,
                        _inRadiusResourceZonesColliders, cellPosition))
                {
                    radiusTile.IsUnreachable = true;
                }

                if (!radiusTile.IsUnreachable && IsNodeInRadiusOverlapTile(cellBounds))
                {
                    radiusTile.IsUnreachable = true;
                }

                // Recorded for excluded cells too; the helpers filter those out.
                radiusTile.HasTile = SourceResourceZone.Tilemap.HasTile(cellPosition);
                tileIndex++;
            }
        }
    }

    private bool IsNodeInRadiusOverlapTile(Bounds cellBounds)
    {
        foreach (var node in _inRadiusNodes)
        {
            if (node.NodeBounds.Intersects(cellBounds)) return true;
        }

        return false;
    }

    /// <summary>
    /// Sorting by noise makes AddResourceTile plant in noise order instead of grid order. A rescan
    /// rewrites the cells in grid order, so it runs again after each one that planting uses.
    /// </summary>
    private void ResortInRadiusTiles()
    {
        if (!SourceResourceZone.Config.IsRenovated) return;
        
        Array.Sort(_inRadiusTiles, (e1, e2) => e1.NoiseFactor.CompareTo(e2.NoiseFactor));
    }

    protected virtual void SetCurrentResourceTile()
    {
        IEnumerable<ResourceZoneRadiusTile> tilesWithResources = FindAllTiles(i => i.HasTile);

        int countTilesWithResources = tilesWithResources.Count();

        if (countTilesWithResources == 0)
        {
            CurrentResourceTile = null;
        }
        else
        {
            // Uniform random pick among reachable cells that hold a tile.
            CurrentResourceTile = tilesWithResources.ElementAt(UnityEngine.Random.Range(0, countTilesWithResources));
        }
    }

    protected override void StartProduction()
    {
        // A running, unpaused production is left alone; otherwise the scan and the tile are
        // refreshed before base.StartProduction.
        if (IsProductionActive && !_productionLerp.IsPaused) return;
        
        UpdateResourceZoneInRadius();
        SetCurrentResourceTile();
        base.StartProduction();
    }

    protected override float GetProductionTime()
    {
        if (!_currentProductionRecipe.IsRenovation) return base.GetProductionTime();

        return SourceResourceZone.Config.RenovationTime;
    }

    protected override void FinishProduction()
    {
        // Planting rescans and resorts first, so it sees the current map in noise order; other
        // recipes go to the HandleTileRemoving hook. Both run before base.FinishProduction.
        if (_currentProductionRecipe.IsRenovation)
        {
            UpdateResourceZoneInRadius();
            ResortInRadiusTiles();
            AddResourceTile();
        }

        if (!_currentProductionRecipe.IsRenovation)
        {
            HandleTileRemoving();
        }

        base.FinishProduction();
    }

    protected virtual void HandleTileRemoving()
    {
    }

    protected override List<ProductionRecipe> CustomCutProductionRecipeRules(
        List<ProductionRecipe> productionRecipes)
    {
        List<ProductionRecipe> finalList = new List<ProductionRecipe>();

        bool renovationFlag = false;
        bool miningFlag = false;

        // When only renovation recipes exist and no cell is free, production stops with a status
        // message saying there is no space to renovate.
        if (productionRecipes.All(i => i.IsRenovation) && !HasEmptyResourcesTile)
        {
            SetProductionStatusMessage(ProductionStatusMessageType.NoEmptySpaceToRenovation);
            return finalList;
        }
        
        foreach (var recipe in productionRecipes)
        {
            // Renovation recipes need a configured renovation recipe, a free reachable cell and
            // renovation enabled; mining recipes need a reachable cell holding a tile and mining
            // enabled.
            if (HasRenovationRecipes && HasEmptyResourcesTile && recipe.IsRenovation && IsEnableRenovation())
            {
                finalList.Add(recipe);
                renovationFlag = true;
            }
            if (HasAvailableResources && !recipe.IsRenovation && IsEnableMining())
            {
                finalList.Add(recipe);
                miningFlag = true;
            }
        }
        
        // The flags are set only when a recipe is added, so an empty result sets both messages in
        // turn, with NoResourcesToMining last.
        if (finalList.Count == 0 && !renovationFlag)
        {
            SetProductionStatusMessage(ProductionStatusMessageType.NoEmptySpaceToRenovation);
        }
        if (finalList.Count == 0 && !miningFlag)
        {
            SetProductionStatusMessage(ProductionStatusMessageType.NoResourcesToMining);
        }

        return finalList;
    }

    /// <summary>
    /// Defaults are renovation off and mining on; subclasses override these.
    /// </summary>
    protected virtual bool IsEnableRenovation()
    {
        return false;
    }

    protected virtual bool IsEnableMining()
    {
        return true;
    }

    private void AddResourceTile()
    {
        if (!HasEmptyResourcesTile) return;
        

        // Plants up to RenovationAmount free reachable cells in array order, which is noise order
        // after a resort. A RenovationAmount of 0 or less never reaches zero in the countdown, so
        // every free reachable cell gets planted.
        int addAmount = SourceResourceZone.Config.RenovationAmount;
        foreach (var tile in _inRadiusTiles)
        {
            if (tile.HasTile || tile.IsUnreachable) continue;
            AddTileToGrid(tile.Position);
            addAmount--;
            if (addAmount == 0) return;
        }
    }

    private void AddTileToGrid(Vector3Int pos)
    {
        // Marks the entry first, so later checks in the same pass see the cell as filled.
        _inRadiusTiles.First(i => i.Position == pos && !i.IsUnreachable).HasTile = true;
        SourceResourceZone.AddSingleTile(pos);
    }
    
    private ResourceZoneRadiusTile FindTile(Predicate<ResourceZoneRadiusTile> predicate)
    {
        return _inRadiusTiles.First(tile => predicate.Invoke(tile) && !tile.IsUnreachable);
    }

    private IEnumerable<ResourceZoneRadiusTile> FindAllTiles(Predicate<ResourceZoneRadiusTile> predicate)
    {
        return _inRadiusTiles.Where(tile => predicate.Invoke(tile) && !tile.IsUnreachable);
    }

    private bool HasTiles(Predicate<ResourceZoneRadiusTile> predicate)
    {
        return _inRadiusTiles.Any(tile => predicate.Invoke(tile) && !tile.IsUnreachable);
    }
}

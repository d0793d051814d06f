/*
 * Handles tile work for resource zones. When the graph's current mission zone changes, each
 * renovated zone with tiles gets the cells where the location collider's bounds overlap its
 * tilemap, and GenerateNestedTiles receives them. Zones that use auto tiles pass on only border
 * cells. The other members answer placement queries: a zone by config, zone colliders inside a
 * circle, whether a cell is free of other zones' tiles and of links, and which renovated zone
 * cells lie under a node or link collider. Results go into caller-owned arrays and dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using Tokyo;
using UnityEngine;

public class ResourceZoneManager : MonoBehaviour, IMPTService
{
	[field: SerializeField] public List<BaseResourceZone> ResourceZones { get; private set; } = new List<BaseResourceZone>();

	[SerializeField] private GraphData _graphData;
	[SerializeField] private ContactFilter2D _tileOverlapLinkFilter;
	[SerializeField] private ContactFilter2D _overlapResourceZonesFilter;
	
	/// <summary>
	/// Added to an integer cell index to test half a unit in from it. Cell (3, -2) is probed at
	/// (3.5, -1.5).
	/// </summary>
	public readonly Vector3 CELL_SIZE = new Vector3(0.5f, 0.5f, 0.0f);
	/// <summary>
	/// Extra size added to the checked collider's bounds so the scan also covers cells around its
	/// edge. Splines are widened by 2 and nodes by 1.
	/// </summary>
	private readonly Vector3 EXTEND_SPLINE_GRID_SIZE = new Vector3(2, 2, 0);
	private readonly Vector3 EXTEND_NODE_GRID_SIZE = new Vector3(1, 1, 0);

	/// <summary>
	/// Reused for every link probe instead of building a new vector each time.
	/// </summary>
	private Vector2 checkTileLinkOverlapWorldPos;
	/// <summary>
	/// One slot is enough because only whether anything was hit matters.
	/// </summary>
	private Collider2D[] _linkOverlapResults = new Collider2D[1];
	private void OnEnable()
	{
		_graphData.OnCurrentMissionZoneChanged += CurrentMissionZoneChanged;
	}

	private void OnDisable()
	{
		_graphData.OnCurrentMissionZoneChanged -= CurrentMissionZoneChanged;
	}

	private void CurrentMissionZoneChanged(LocationData location)
	{
		var locationBounds = GraphManager.Instance().LocationColliders.Find(i => i.Location == location).Collider.bounds;

		List<Vector3Int> cellPositions = new List<Vector3Int>();
		var cell = Vector3Int.zero;
		foreach (var resourceZone in ResourceZones.Where(rz => rz.Config.IsRenovated))
		{
			if(resourceZone.Tilemap.GetUsedTilesCount() == 0) continue;
			
			// Expresses the location bounds in the tilemap's local space so they can be
			// intersected with localBounds.
			var locationLocalBounds = new Bounds(resourceZone.Tilemap.WorldToLocal(locationBounds.center), resourceZone.Tilemap.WorldToLocal(locationBounds.size));
			var tilemapBounds = resourceZone.Tilemap.localBounds;
			var isOverlapZone = tilemapBounds.Intersects(locationLocalBounds);
			if(isOverlapZone == false) continue;

			// Clamps to the intersection, and int casts truncate toward zero. Location x -3.7..5.2
			// with tilemap x -10..4 gives minX = -3 and maxX = 4, so x runs from -3 to 3.
			var minX = (int) (locationLocalBounds.min.x < tilemapBounds.min.x ? tilemapBounds.min.x : locationLocalBounds.min.x);
			var maxX = (int) (locationLocalBounds.max.x > tilemapBounds.max.x ? tilemapBounds.max.x : locationLocalBounds.max.x);
			var minY = (int) (locationLocalBounds.min.y < tilemapBounds.min.y ? tilemapBounds.min.y : locationLocalBounds.min.y);
			var maxY = (int) (locationLocalBounds.max.y > tilemapBounds.max.y ? tilemapBounds.max.y : locationLocalBounds.max.y);

			var useAutoTile = IAutoTile.IsAutoTile(resourceZone.Tilemap);
			// The four side neighbours. A cell is a border cell when at least one of them has no
			// tile.
			var outerBorders = new Vector3Int[]{new Vector3Int(-1, 0, 0), new Vector3Int(0, 1, 0), new Vector3Int(1, 0, 0), new Vector3Int(0, -1, 0)};
			for (var xc = minX; xc < maxX; xc++)
			{
				for (var yc = minY; yc < maxY; yc++)
				{
					cell.x = xc;
					cell.y = yc;
					if (resourceZone.Tilemap.HasTile(cell))
					{
						if (useAutoTile)
						{
							// For auto tiles, the centre of a 3×3 block has all four neighbours
							// and is skipped, while its edge cells are kept.
							var isOuterTile = outerBorders.Any(b => resourceZone.Tilemap.HasTile(cell + b) == false);
							if(isOuterTile == false) continue;
						}

						cellPositions.Add(cell);
					}
				}
			}

			// The list is reused for each zone, so it is cleared once that zone has its cells.
			resourceZone.GenerateNestedTiles(cellPositions.ToArray());
			cellPositions.Clear();
		}
	}

	public BaseResourceZone GetResourceZoneByType(ResourceZoneDataSO config)
	{
		// Returns null when no zone has this config.
		return ResourceZones.Find(i => i.Config == config);
	}

	private bool IsTileOverlapLink(Vector2 pos)
	{
		// Tests a 1×1 unrotated box against the link filter.
		var colliders = Physics2D.OverlapBox(pos, Vector2.one, 0f, _tileOverlapLinkFilter, _linkOverlapResults);
		return colliders > 0;
	}
	
	private bool IsTileOverlapLink(Vector3Int pos)
	{
		checkTileLinkOverlapWorldPos.x = pos.x + CELL_SIZE.x;
		checkTileLinkOverlapWorldPos.y = pos.y + CELL_SIZE.y;
		return IsTileOverlapLink(checkTileLinkOverlapWorldPos);
	}

	/// <summary>
	/// The array's length caps how many colliders are stored, and the returned count is discarded.
	/// Readers such as IsCellIsEmpty skip null slots.
	/// </summary>
	public void GetOverlappedResourceZones(Vector2 pos, float radius, ref Collider2D[] overlappedResourceZoneCheck)
	{
		// заполняем массив overlappedResourceZoneCheck
		Physics2D.OverlapCircle(pos, radius, _overlapResourceZonesFilter, overlappedResourceZoneCheck);
	}
	
	/// <summary>
	/// A cell is empty when no other active zone among the given colliders has a tile there and no
	/// link overlaps the cell. currZone's own tiles are ignored.
	/// </summary>
	public bool IsCellIsEmpty(BaseResourceZone currZone, Collider2D[] overlappedResourceZonesColliders, Vector3Int cellPos)
	{
		foreach (var col in overlappedResourceZonesColliders)
		{
			if(col == null) continue;

			var rz = col.GetComponent<BaseResourceZone>();
			if (rz.gameObject.activeInHierarchy && rz != currZone)
			{
				// Если на позиции cellPos есть тайл
				var tileBase = rz.Tilemap.GetTile(cellPos);
				if (tileBase != null)
					return false;
			}
		}

		if (IsTileOverlapLink(cellPos))
		{
			return false;
		}
		
		return true;
	}

	public void GetOverlappedRemovableTilesBySpline(PolygonCollider2D linkCollider, List<Collider2D> overlappedColliders, ref Dictionary<BaseResourceZone, List<Vector3Int>> cuttedTiles)
	{
		GetOverlappedRemovableTiles(linkCollider, overlappedColliders, ref cuttedTiles, EXTEND_SPLINE_GRID_SIZE, (worldPos) =>
		{
			// Keeps a spline cell only if a link collider also overlaps that probe point.
			return IsTileOverlapLink((Vector2)worldPos);
		});
	}

	public void GetOverlappedRemovableTilesByNode(BoxCollider2D nodeCollider, List<Collider2D> overlappedColliders, ref Dictionary<BaseResourceZone, List<Vector3Int>> cuttedTiles)
	{
		GetOverlappedRemovableTiles(nodeCollider, overlappedColliders, ref cuttedTiles, EXTEND_NODE_GRID_SIZE);
	}

	private void GetOverlappedRemovableTiles(Collider2D checkCollider, List<Collider2D> overlappedColliders, ref Dictionary<BaseResourceZone, List<Vector3Int>> overlappedTiles, Vector3 gridCheckExtender, Func<Vector3, bool> specificCheck = null)
    {
	    // Lists are emptied but keys stay, so a zone missed this time remains with an empty list.
	    foreach (var kvp in overlappedTiles)
	    {
		    kvp.Value.Clear();
	    }

	    var overlappedResourceZones = overlappedColliders.FindAll(i => i.gameObject.layer == LayerMask.NameToLayer("ResourceZone")).ConvertAll(i => i.GetComponent<BaseResourceZone>());
	    if (overlappedResourceZones.Count == 0) return;
	    
	    // Cells are computed on the first zone's tilemap, and those coordinates are then used to
	    // look up tiles in every zone.
	    var gridLayout = overlappedResourceZones[0].Tilemap;
	    
		// For a 2×1 node box, the size grows to 3×2. Probes land at the centre cell plus x offsets
		// -1, 0, 1 and y offsets -0.5, 0.5.
		var cuttedPosition = gridLayout.WorldToCell(checkCollider.bounds.center);
		var cuttedSize = checkCollider.bounds.size;
		cuttedSize += gridCheckExtender;
		var cuttedExtDiv2 = cuttedSize / 2f;

		var subVector = default(Vector3);
		for (int x = 0; x < cuttedSize.x; x++)
		{
			for (int y = 0; y < cuttedSize.y; y++)
			{
				subVector.x = x;
				subVector.y = y;
				var worldPos = (Vector3)cuttedPosition + CELL_SIZE + subVector - cuttedExtDiv2;
				var cellPos = gridLayout.WorldToCell(worldPos);
				foreach (var zone in overlappedResourceZones)
				{
					// Non-renovated zones, empty cells and cells rejected by specificCheck are
					// skipped.
					if (!zone.Config.IsRenovated) continue;
					if (zone.Tilemap.GetTile(cellPos) == null) continue;
					if(specificCheck != null && !specificCheck(worldPos)) continue;
					
					if (overlappedTiles.ContainsKey(zone) == false)
						overlappedTiles.Add(zone, new List<Vector3Int>{ cellPos });
					else
						overlappedTiles[zone].Add(cellPos);
				}
			}
		}
	}
}

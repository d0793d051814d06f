using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(
    fileName = "ResourceZoneData_",
    menuName = "BPT/ResourceZone Data",
    order = 1)]

public class ResourceZoneDataSO : BaseDataSO
{
    public float RenovationTime;
    public int RenovationAmount;
    public int ResourcesByTile;
    public TileBase TileBase;
    public TileBase NestedTileBase;
    /// <summary>
    /// A zone with resources on its tiles counts as renovated: its tiles are cut and planted again.
    /// </summary>
    public bool IsRenovated => ResourcesByTile > 0;
    public Color InfluenceDiameterColor;
    
    public override void OnValidate()
    {
        ID = $"resourcezone.{name.ToLower()}";
    }
    
    public override string LocTerm() => $"ResourceZones/{ID}";
}

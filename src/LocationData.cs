/*
 * Location asset with an optional parent, a start camera position and the constructions it offers;
 * its ID is "location." plus the lowercased asset name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(
    fileName = "Location",
    menuName = "CALLENEX/Data/LocationData",
    order = 4)]
public class LocationData : BaseDataSO
{
    [SerializeField]
    public LocationData ParentLocation;
    [field: SerializeField] public Vector2 StartCameraPosition { get; private set; }

    [SerializeField]
    public List<ConstructionData> Constructions = new List<ConstructionData>();

    public override void OnValidate()
    {
        ID = $"location.{name.ToLower()}";
    }

    public override string LocTerm() => $"Locations/{ID}";

    /// <summary>
    /// Returns the location's own list itself, not a copy, when it is non-empty; otherwise it walks
    /// up through parents, so a child with an empty list under a parent holding [A, B] gets [A, B],
    /// and with no parent a new empty list is returned.
    /// </summary>
    public List<ConstructionData> GetLocationConstructions()
    {
        if (Constructions.Count != 0)
        {
            return Constructions;
        }
        else if (Constructions.Count == 0 && ParentLocation != null)
        {
            return ParentLocation.GetLocationConstructions();
        }

        return new List<ConstructionData>();
    }
}

/// <summary>
/// Seven construction behaviour groups, implicitly numbered 0 to 6 in declaration order.
/// </summary>
public enum ConstructionBehaviourGroupType
{
    BaseConstruction,
    Storage,
    Mission,
    ResourceZonesConstruction,
    CutGrain,
    PlantingGathering,
    GrowingShearing
}

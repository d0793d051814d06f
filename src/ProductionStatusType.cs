/// <summary>
/// Normal must stay first: it is the default that BaseConstruction starts from.
/// </summary>
public enum ProductionStatusType
{
    Normal,
    None,
    Paused,
    NoResources,
    NoMaintenance
}

/// <summary>
/// Ten production status messages, with None first and so the default value 0.
/// </summary>
public enum ProductionStatusMessageType
{
    None,
    Normal,
    Paused,
    NoResources,
    NoResourcesToMining,
    NoEmptySpaceInStorage,
    NoEmptySpaceToRenovation,
    NoMaintenance,
    NoTransport,
    NoTransportInStorageZone
}

namespace CALLENEX.Audio
{
    /// <summary>
    /// Values 1 to 299 play on the UI source; values from 300 play at a position (see AudioManager.Play).
    /// </summary>
    public enum SFXType
    {
        UI_WindowOpen = 1,
        NodeLinkConnected = 2,
        NodeLinkDestroy = 3,
        NodeLinkSpawn = 4,
        NodeMouseDown = 5,
        NodeMouseUp = 6,

        ST_Farm = 300,
        ST_Fisherman = 301,
        ST_Forester = 302,
        ST_PigFarm = 303,
        ST_Quarry = 304,
        ST_Sawmill = 305,
        ST_SheepFarm = 306,
        ST_Well = 307
    }
}

namespace CALLENEX.Quests
{
    /// <summary>
    /// The values are saved, so each keeps its explicit number.
    /// </summary>
    public enum QuestEventType
    {
        Build = 0,
        Collect = 1,
        ConnectConstructions = 2,
        DisconnectConstructions = 3,
        ConnectWaterLink = 4,
        MoveConstruction = 5,
        Research = 6,
        SendToMission = 7,
        UI = 8,
        HiddenObjective = 9
    }
}

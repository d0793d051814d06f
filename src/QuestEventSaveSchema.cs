/*
 * Immutable save record of a collected quest event, built either from JSON or from a live
 * QuestEvent.
 */
using System.Collections.Generic;
using CALLENEX.Quests;
using Newtonsoft.Json;

public class QuestEventSaveSchema : BaseGraphSaveSchema
{
    public readonly QuestEventType EventType;
    public readonly List<string> EventID;
    public readonly string LocationID;

    [JsonConstructor]
    public QuestEventSaveSchema(QuestEventType eventType, List<string> eventID, string locationID)
    {
        EventType = eventType;
        EventID = eventID;
        LocationID = locationID;
    }

    /// <summary>
    /// Stores the location as its ID, or as an empty string when there is none, and keeps the same
    /// EventID list instance.
    /// </summary>
    public QuestEventSaveSchema(QuestEvent questEvent)
    {
        EventType = questEvent.EventType;
        EventID = questEvent.EventID;
        LocationID = questEvent.Location == null ? string.Empty : questEvent.Location.ID;
    }
}

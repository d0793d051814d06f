/*
 * Describes a game happening that quest objectives wait for: an event type, a list of config IDs
 * and an optional location. The same shape serves as an objective's target and as an event the
 * game sends, and the quest manager compares the two. LocTerm picks the localization term that
 * shows an objective, and fills placeholder parameters for types that name constructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CALLENEX.Data;
using CALLENEX.Research;


namespace CALLENEX.Quests
{
    [Serializable]
    public class QuestEvent
    {
        public QuestEventType EventType;
        public List<string> EventID = new List<string>();
        public LocationData Location;
    
        public QuestEvent(QuestEventType questEventType, List<string> eventIDs, LocationData location = null)
        {
            EventType = questEventType;
            EventID = eventIDs;
            Location = location;
        }
    
        /// <summary>
        /// Collects the ID of each given config; a null list leaves EventID as the empty list from
        /// its initializer.
        /// </summary>
        public QuestEvent(QuestEventType questEventType, List<BaseDataSO> events, LocationData location = null)
        {
            EventType = questEventType;
            Location = location;
        
            if (events == null)
                return;
        
            foreach (var @event in events)
            {
                EventID.Add(@event.ID);
            }
        }

        /// <summary>
        /// Returns the term for this event's type and may write parameters into paramsManager as a
        /// side effect; a type with no branch here gets an empty string. Types that read
        /// EventID.First() or EventID[0] need at least one ID, and connect or disconnect need two,
        /// in order.
        /// </summary>
        public string LocTerm(LocalizationParamsManager paramsManager)
        {
            if (EventType == QuestEventType.Build)
            {
                return DataManager.GetConfig<ConstructionData>(EventID.First()).LocTerm();
            }

            // Both constructions resolve to their latest nested terms and go in as CONSTRUCTION_1
            // and CONSTRUCTION_2, so the shared connect or disconnect sentence can name them.
            if (EventType == QuestEventType.ConnectConstructions || EventType == QuestEventType.DisconnectConstructions)
            {
                paramsManager.SetParameterValue("CONSTRUCTION_1",
                    LocalizationManager.GetLatestNestedTerm(DataManager.GetConfig<ConstructionData>(EventID[0]).LocTerm()));
                paramsManager.SetParameterValue("CONSTRUCTION_2",
                    LocalizationManager.GetLatestNestedTerm(DataManager.GetConfig<ConstructionData>(EventID[1]).LocTerm()));

                return EventType == QuestEventType.ConnectConstructions
                    ? "Quests/quest.common.objective.connect"
                    : "Quests/quest.common.objective.disconnect";
            }

            if (EventType == QuestEventType.Collect || EventType == QuestEventType.SendToMission)
            {
                return DataManager.GetConfig<StuffType>(EventID.First()).LocTerm();
            }

            if (EventType == QuestEventType.UI)
            {
                return DataManager.GetConfig<QuestUIEventType>(EventID.First()).LocTerm();
            }

            if (EventType == QuestEventType.Research)
            {
                return DataManager.GetConfig<ResearchConfigSO>(EventID.First()).LocTerm();
            }

            if (EventType == QuestEventType.ConnectWaterLink)
            {
                return "Quests/quest.common.objective.connectwaterlink";
            }

            if (EventType == QuestEventType.MoveConstruction)
            {
                paramsManager.SetParameterValue("CONSTRUCTION_1",
                    LocalizationManager.GetLatestNestedTerm(DataManager.GetConfig<ConstructionData>(EventID[0]).LocTerm()));
                
                return "Quests/quest.common.objective.moveconstructionto";
            }

            return String.Empty;
        }
    }
}

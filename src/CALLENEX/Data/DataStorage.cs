/*
 * Holds references to the game's data configs in one asset: single configs as properties, plus
 * full lists for each kind that GetConfig searches by ID. GraphData reads the Locations and Stuffs
 * lists to build per-location storage, so the entries there decide which locations and stuff types
 * exist at run time. The properties have private setters, so their values come from the Unity
 * inspector rather than from code. GetConfig picks one list by the exact requested type and
 * returns the first entry whose ID matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Quests;
using CALLENEX.Research;
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "DataStorage", menuName = "CALLENEX/Data/DataStorage", order = 999)]
    public class DataStorage : ScriptableObject
    {
        [SerializeField] public BaseDataSO ResearchCategoryConstructions; 
        [SerializeField] public BaseDataSO ResearchCategoryUpgrades; 
        /// <summary>
        /// The field-targeted SerializeField makes Unity serialize the compiler-generated backing
        /// field, so the inspector can assign these values while other code can only read them.
        /// </summary>
        [field: SerializeField] public AvailableContentData AvailableContent { get; private set; }
        [field: SerializeField] public StuffType StuffTypeAny { get; private set; }
        [field: SerializeField] public LocationData MasterLocation { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeOpenBuildMenu { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeOpenResearchMenu { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeCameraMove { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeCameraZoom { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeMoveToMissionClick { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeClickToSteamIcon { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeClickToDiscordIcon { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeBackToMasterClick { get; private set; }
        [field: SerializeField] public GameSpeedStatusType GameSpeedStatusPause { get; private set; }
        [field: SerializeField] public GameSpeedStatusType GameSpeedStatus1x { get; private set; }
        [field: SerializeField] public GameSpeedStatusType GameSpeedStatus2x { get; private set; }
        [field: SerializeField] public GameSpeedStatusType GameSpeedStatus3x { get; private set; }
        
        [field: SerializeField] public AchievementsData AchievementResearchFirst { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchConstruction50 { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchConstructionAll { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchUpgrades50 { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchUpgradesAll { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchAll { get; private set; }
        [field: SerializeField] public Setting SettingSharingData { get; private set; }

        /// <summary>
        /// Lists start empty rather than null, so GetConfig can search a newly created asset
        /// without a null check on the list itself.
        /// </summary>
        [field: SerializeField] public List<StuffType> Stuffs { get; private set; } = new List<StuffType>();
        [field: SerializeField] public List<ConstructionData> Constructions { get; private set; } = new List<ConstructionData>();
        [field: SerializeField] public List<LocationData> Locations { get; private set; } = new List<LocationData>();
        [field: SerializeField] public List<ResourceZoneDataSO> ResourceZones { get; private set; } = new List<ResourceZoneDataSO>();
        [field: SerializeField] public List<QuestsArcDataSO> QuestArcs { get; private set; } = new List<QuestsArcDataSO>();
        [field: SerializeField] public List<QuestDataSO> Quests { get; private set; } = new List<QuestDataSO>();
        [field: SerializeField] public List<ResearchConfigSO> Researches { get; private set; } = new List<ResearchConfigSO>();
        [field: SerializeField] public List<QuestUIEventType> QuestUIEvents { get; private set; } = new List<QuestUIEventType>();
        [field: SerializeField] public List<TierData> Tiers { get; private set; } = new List<TierData>();
        [field: SerializeField] public List<GameSpeedStatusType> GameSpeedStatuses { get; private set; } = new List<GameSpeedStatusType>();
        [field: SerializeField] public List<UITerm> Terms { get; private set; } = new List<UITerm>();
        [field: SerializeField] public List<ConstructionData> ConstructionStorages { get; private set; } = new List<ConstructionData>();
        [field: SerializeField] public List<StuffType> ResourceBarStuffs { get; private set; } = new List<StuffType>();
        /// <summary>
        /// One entry per location; see ZoneStorageCapacityResearches.
        /// </summary>
        [field: SerializeField] public List<ZoneStorageCapacityResearches> ResearchesStorageCapacity { get; private set; } = new List<ZoneStorageCapacityResearches>();
        [field: SerializeField] public List<EndGameMessageStepData> EndGameMessageSteps { get; private set; } = new List<EndGameMessageStepData>();
        
        /// <summary>
        /// Serializable so Unity can store and edit instances as elements of the
        /// ResearchesStorageCapacity list; each one pairs one location with the research configs
        /// listed for it.
        /// </summary>
        [Serializable]
        public class ZoneStorageCapacityResearches
        {
            public LocationData Location;
            public List<ResearchConfigSO> Researches = new List<ResearchConfigSO>();
        }

        /// <summary>
        /// The check is on the exact type, so a subtype of a listed type, or an unlisted type such
        /// as Setting, reaches the final return null. Each search is linear and takes the first
        /// match, so with duplicate IDs the earlier list entry wins, and no match also gives null.
        /// </summary>
        public T GetConfig<T>(string configID) where T : BaseDataSO
        {
            if (typeof(T) == typeof(StuffType))
            {
                // T is already known to be the list's element type here, so the as T cast returns
                // null only when nothing matched.
                return Stuffs.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(ConstructionData))
            {
                return Constructions.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(LocationData))
            {
                return Locations.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(ResourceZoneDataSO))
            {
                return ResourceZones.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(QuestsArcDataSO))
            {
                return QuestArcs.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(QuestDataSO))
            {
                return Quests.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(ResearchConfigSO))
            {
                return Researches.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(QuestUIEventType))
            {
                return QuestUIEvents.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(TierData))
            {
                return Tiers.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(GameSpeedStatusType))
            {
                return GameSpeedStatuses.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(UITerm))
            {
                return Terms.FirstOrDefault(i => i.ID == configID) as T;
            }
            // Production status configs are UITerm assets kept in Terms. The first term with the
            // ID is returned, and as T gives null if that term is a plain UITerm rather than this
            // subtype.
            if (typeof(T) == typeof(UIConstructionProductionStatusConfig))
            {
                return Terms.FirstOrDefault(i => i.ID == configID) as T;
            }
            if (typeof(T) == typeof(EndGameMessageStepData))
            {
                return EndGameMessageSteps.FirstOrDefault(i => i.ID == configID) as T;
            }

            return null;
        }
    }
}

/*
 * Static access point for game data. SetDataStorages must run first, because almost every member
 * reads the DataStorage or GraphData it stores, and the nested classes are shortcuts to single
 * assets in DataStorage. Availability is built in layers: IsAvailableContent applies the optional
 * AvailableContentData filter, tiers must also be unlocked in GraphData (UnlockTierIfPossible adds
 * them for a given quest), and locations narrow tiers and stuff types to the constructions they
 * offer. Level save schemas are kept separately in LevelConfigs, keyed by ID.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using UnityEngine;
using UnityEngine.Tilemaps;

public static class DataManager
{
    public static DataStorage DataStorage { get; private set; }
    public static GraphData GraphData { get; private set; }
    public static Dictionary<string, LevelSaveSchema> LevelConfigs { get; } = new Dictionary<string, LevelSaveSchema>();

    public static void SetDataStorages(DataStorage dataStorage, GraphData graphData)
    {
        DataStorage = dataStorage;
        GraphData = graphData;
    }

    /// <summary>
    /// Dictionary.Add throws when a schema with the same ID is already loaded, or when the ID is
    /// null, so each level can be loaded only once.
    /// </summary>
    public static void LoadLevelConfig(LevelSaveSchema schema)
    {
        LevelConfigs.Add(schema.ID, schema);
    }

    /// <summary>
    /// Logs the missing ID and type, then throws InvalidOperationException instead of returning
    /// null, so callers never receive a missing config.
    /// </summary>
    public static T GetConfig<T>(string configID)
    where T : BaseDataSO
    {
        var config = DataStorage.GetConfig<T>(configID);
        if (config == null)
        {
            Debug.LogError($"DataManager: \"{configID}\" with {typeof(T).Name} not found in DataStorage");
            throw new System.InvalidOperationException();
        }

        return config;
    }

    /// <summary>
    /// Deferred query: a tier must be in GraphData.UnlockedTiers and pass the content filter, and
    /// both are checked when the result is enumerated, not when this is called.
    /// </summary>
    private static IEnumerable<TierData> GetAvailableTiers()
    {
        return DataStorage.Tiers
            .Where(t => GraphData.UnlockedTiers.Contains(t))
            .Where(DataManager.IsAvailableContent);
    }

    /// <summary>
    /// Keeps available tiers with at least one construction the location offers, directly or
    /// through its parent; the location's list is fetched once, before the deferred tier query
    /// runs.
    /// </summary>
    public static IEnumerable<TierData> GetAvailableTiersInLocation(LocationData location)
    {
        var locationConstructions = location.GetLocationConstructions();
        return GetAvailableTiers()
            .Where(tier =>
                tier.Constructions.Any(i => locationConstructions.Contains(i)));
    }

    /// <summary>
    /// Adds every tier whose unlock quest is this quest, skipping tiers already unlocked so none is
    /// listed twice; tiers tied to other quests are left alone.
    /// </summary>
    public static void UnlockTierIfPossible(QuestDataSO quest)
    {
        foreach (var tier in DataStorage.Tiers
                     .Where(tier => tier.UnlockedByQuest == quest))
        {
            if (GraphData.UnlockedTiers.Contains(tier) == false)
            {
                GraphData.UnlockedTiers.Add(tier);
            }
        }
    }

    /// <summary>
    /// With no AvailableContentData asset everything counts as available; with one, only its listed
    /// constructions, tiers and researches pass.
    /// </summary>
    public static bool IsAvailableContent(BaseDataSO data)
    {
        if (DataStorage.AvailableContent == null)
        {
            return true;
        }

        return DataStorage.AvailableContent.IsAvailableContent(data);
    }

    /// <summary>
    /// Gathers stuff types from the out pins, then the in pins, of the tier's constructions that
    /// pass the filter and belong to the location, skipping pins of the Any type; Distinct drops
    /// repeats, so two constructions that output the same stuff report it once.
    /// </summary>
    public static IEnumerable<StuffType> GetAvailableStuffs(TierData tier, LocationData location)
    {
        var locationConstructions = location.GetLocationConstructions();
        var tierConstructions = tier.Constructions
            .Where(IsAvailableContent)
            .Where(i => locationConstructions.Contains(i));

        var availableStuffs = new List<StuffType>();
        foreach (var constructionData in tierConstructions)
        {
            availableStuffs.AddRange(constructionData.PinsOut.Where(pin => pin.StuffType != DataManager.StuffTypes.Any)
                .Select(pin => pin.StuffType));
            availableStuffs.AddRange(constructionData.PinsIn.Where(pin => pin.StuffType != DataManager.StuffTypes.Any)
                .Select(pin => pin.StuffType));
        }

        return availableStuffs.Distinct();
    }

    /// <summary>
    /// Merges the per-tier results for each available tier in the location, applying Distinct again
    /// because one stuff type can occur in several tiers.
    /// </summary>
    public static IEnumerable<StuffType> GetAvailableStuffs(LocationData location)
    {
        var availableStuffs = new List<StuffType>();
        var availableTiers = GetAvailableTiersInLocation(location);
        foreach (var tier in availableTiers)
        {
            availableStuffs.AddRange(GetAvailableStuffs(tier, location));
        }

        return availableStuffs.Distinct();
    }

    /// <summary>
    /// Keeps filtered researches that have no unlock quest or whose quest is complete, and
    /// evaluates them now into a new list.
    /// </summary>
    public static List<ResearchConfigSO> GetAvailableResearches()
    {
        return DataManager.DataStorage.Researches
            .Where(DataManager.IsAvailableContent)
            .Where(i => i.UnlockByQuest == null || (i.UnlockByQuest != null && i.UnlockByQuest.IsComplete))
            .ToList();
    }

    /// <summary>
    /// Counts by category reference over all researches, ignoring the content filter and quest
    /// state.
    /// </summary>
    public static int GetResearchesByCategoryCount(BaseDataSO category)
    {
        return DataManager.DataStorage.Researches.Count(i => i.Category == category);
    }

    /// <summary>
    /// As above, but a research also needs its ID in ids, compared as exact strings.
    /// </summary>
    public static int GetResearchesByCategoryCount(BaseDataSO category, List<string> ids)
    {
        return DataManager.DataStorage.Researches.Count(i => i.Category == category && ids.Contains(i.ID));
    }

    /// <summary>
    /// List.Find returns the first matching tier in DataStorage order, or null when no tier lists
    /// the construction.
    /// </summary>
    public static TierData GetTier(ConstructionData construction)
    {
        return DataManager.DataStorage.Tiers.Find(i => i.Constructions.Contains(construction));
    }

    /// <summary>
    /// Searches only the Terms entries of type UIConstructionProductionStatusConfig and returns the
    /// first with this message type, or null.
    /// </summary>
    public static UIConstructionProductionStatusConfig GetStatusMessageConfig(ProductionStatusMessageType messageType)
    {
        return DataManager.DataStorage.Terms
            .OfType<UIConstructionProductionStatusConfig>()
            .FirstOrDefault(i => i.ProductionStatusMessage == messageType);
    }

    //
    // CONFIGS
    //
    public static class StuffTypes
    {
        /// <summary>
        /// Accessors in these nested classes read DataStorage on every call, so they follow
        /// whichever storage SetDataStorages set most recently; this is the stuff type whose pins
        /// GetAvailableStuffs leaves out.
        /// </summary>
        public static StuffType Any => DataManager.DataStorage.StuffTypeAny;
    }

    public static class Constructions
    {
        public static List<ConstructionData> Storages => DataManager.DataStorage.ConstructionStorages;
    }

    public static class Locations
    {
        public static LocationData Master => DataManager.DataStorage.MasterLocation;
    }

    public static class QuestUIEventTypes
    {
        public static QuestUIEventType OpenBuildMenu => DataManager.DataStorage.QuestUIEventTypeOpenBuildMenu;
        public static QuestUIEventType OpenResearchMenu => DataManager.DataStorage.QuestUIEventTypeOpenResearchMenu;
        public static QuestUIEventType CameraMove => DataManager.DataStorage.QuestUIEventTypeCameraMove;
        public static QuestUIEventType CameraZoom => DataManager.DataStorage.QuestUIEventTypeCameraZoom;
        public static QuestUIEventType MoveToMissionClick => DataManager.DataStorage.QuestUIEventTypeMoveToMissionClick;
        public static QuestUIEventType ClickToSteamIcon => DataManager.DataStorage.QuestUIEventTypeClickToSteamIcon;
        public static QuestUIEventType ClickToDiscordIcon => DataManager.DataStorage.QuestUIEventTypeClickToDiscordIcon;
        public static QuestUIEventType BackToMasterClick => DataManager.DataStorage.QuestUIEventTypeBackToMasterClick;
    }

    public static class GameSpeedStatuses
    {
        public static GameSpeedStatusType Pause => DataManager.DataStorage.GameSpeedStatusPause;
        public static GameSpeedStatusType Speed1x => DataManager.DataStorage.GameSpeedStatus1x;
        public static GameSpeedStatusType Speed2x => DataManager.DataStorage.GameSpeedStatus2x;
        public static GameSpeedStatusType Speed3x => DataManager.DataStorage.GameSpeedStatus3x;
    }

    public static class ResearchAchievements
    {
        public static AchievementsData AchievementResearchFirst => DataManager.DataStorage.AchievementResearchFirst;
        public static AchievementsData AchievementResearchConstruction50 => DataManager.DataStorage.AchievementResearchConstruction50;
        public static AchievementsData AchievementResearchConstructionAll => DataManager.DataStorage.AchievementResearchConstructionAll;
        public static AchievementsData AchievementResearchUpgrades50 => DataManager.DataStorage.AchievementResearchUpgrades50;
        public static AchievementsData AchievementResearchUpgradesAll => DataManager.DataStorage.AchievementResearchUpgradesAll;
        public static AchievementsData AchievementResearchAll => DataManager.DataStorage.AchievementResearchAll;
    }

    public static class ResearchCategory
    {
        public static BaseDataSO ResearchCategoryConstructions => DataManager.DataStorage.ResearchCategoryConstructions;
        public static BaseDataSO ResearchCategoryUpgrades => DataManager.DataStorage.ResearchCategoryUpgrades;
    }

    public static class Settings
    {
        public static Setting SharingData => DataManager.DataStorage.SettingSharingData;
    }
}

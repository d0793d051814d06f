/*
 * Stores the game as one JSON quicksave file in Application.persistentDataPath using
 * Newtonsoft.Json. Save collects resource storage, camera positions, graph entities and the quest,
 * research and player-statistic services into a LevelSaveSchema; Load reads it back or falls back
 * to the "level1" configuration. BackupSave copies the existing file into a "_backup" folder under
 * a timestamped name, and DeleteQuickSave removes it. File errors are logged to the Unity console
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALLENEX.Quests;
using CALLENEX.Research;
using Newtonsoft.Json;
using Tokyo;
using UnityEngine;

public static class SaveManager
{
    const string QUICKSAVE_NAME = "quicksave.sav";
    const string BACKUP_DIR_PATH = "_backup";

    /// <summary>
    /// Starts true and becomes false only when Load returns a real save; nothing here sets it back.
    /// </summary>
    public static bool IsFreshStart { get; private set; } = true;

    static bool IsSaveExist => File.Exists(Path.Combine(Application.persistentDataPath, QUICKSAVE_NAME));

    public static void Save()
    {
        var levelData = BuildLevelSaveObject();
        // Building and serializing run outside the try, so their exceptions reach the caller; only
        // the file write is caught.
        string json = JsonConvert.SerializeObject(levelData);
        string filePath = Path.Combine(Application.persistentDataPath, QUICKSAVE_NAME);
        try
        {
            File.WriteAllText(filePath, json);
        }
        catch (Exception exception)
        {
            Debug.LogError($"Failed to write to {filePath} with exception {exception}");
        }
    }

    public static LevelSaveSchema Load()
    {
        // Returned for a missing file, an empty saved version, a version below the minimum, or any
        // read, parse or version-format exception.
        var levelData = DataManager.LevelConfigs["level1"];
        if (!IsSaveExist)
        {
            return levelData;
        }

        string filePath = Path.Combine(Application.persistentDataPath, QUICKSAVE_NAME);
        try
        {
            var save = JsonConvert.DeserializeObject<LevelSaveSchema>(File.ReadAllText(filePath));
            
            if (string.IsNullOrEmpty(save.System.Version))
            {
                return levelData;
            }
            
            Version currentVersion = new(Application.version);
            Version loadedVersion = new(save.System.Version);
            Version minCompatibleVersion = new("0.9.315");

            // Saves older than "0.9.315" are refused: "0.9.300" compares lower and loads the
            // default level, while "0.9.315" or later loads the save.
            if (loadedVersion.CompareTo(minCompatibleVersion) < 0)
            {
                return levelData;
            }

            IsFreshStart = false;

            return save;
        }
        catch (Exception exception)
        {
            Debug.LogError($"Failed to read from {filePath} with exception {exception}");
            return levelData;
        }
    }

    public static void BackupSave()
    {
        try
        {
            if (!IsSaveExist)
            {
                return;
            }
            string from = Path.Combine(Application.persistentDataPath, QUICKSAVE_NAME);
            var backupDir = Path.Combine(Application.persistentDataPath, BACKUP_DIR_PATH);
            // File.Copy without overwrite throws if a backup with the same second-resolution name
            // exists; the catch logs it.
            string to = Path.Combine(backupDir, $"{QUICKSAVE_NAME}_{DateTime.Now:yyyyMMddHHmmss}.bak");

            if (!Directory.Exists(backupDir))
            {
                Directory.CreateDirectory(backupDir);
            }

            File.Copy(from, to);
        }
        catch (Exception e)
        {
            Debug.LogError($"[CALLENEX] Save backup could not be created. Error: {e}");
        }
    }

    public static void DeleteQuickSave()
    {
        if (!IsSaveExist)
            return;

        var path = Path.Combine(Application.persistentDataPath, QUICKSAVE_NAME);

        try
        {
            File.Delete(path);
        }
        catch (Exception exception)
        {
            Debug.LogError($"Failed to delete file from {path} with exception {exception}");
        }
    }

    private static LevelSaveSchema BuildLevelSaveObject()
    {
        var levelSaveObject = new LevelSaveSchema
        {
            ID = "level1"
        };

        levelSaveObject.System.Version = Application.version;

        // Walks every location's stuff amounts; zero amounts are skipped as the inner comment
        // notes.
        foreach (var (locationID, resourceDict) in DataManager.GraphData.GlobalStuffStorage)
        foreach (var (stuffType, stuffAmount) in resourceDict)
        {
            // Zero amounts are not stored. If a stuff ID repeats within a location, the last amount
            // wins.
            if (stuffAmount == 0)
                continue;

            if (levelSaveObject.GlobalStuffStorage.ContainsKey(locationID))
            {
                if (levelSaveObject.GlobalStuffStorage[locationID].ContainsKey(stuffType.ID))
                {
                    levelSaveObject.GlobalStuffStorage[locationID][stuffType.ID] = stuffAmount;
                }
                else
                {
                    levelSaveObject.GlobalStuffStorage[locationID].Add(stuffType.ID, stuffAmount);
                }
            }
            else
            {
                levelSaveObject.GlobalStuffStorage.Add(locationID, new Dictionary<string, int>
                {
                    {stuffType.ID, stuffAmount}
                });
            }
        }

        // The active location stores the live virtual camera position; other locations store
        // GraphManager's remembered position if present, and those with neither are left out.
        levelSaveObject.Missions.LastActiveMission = DataManager.GraphData.CurrentLocation.ID;
        foreach(var location in DataManager.DataStorage.Locations)
        {
            if (location.ID == levelSaveObject.Missions.LastActiveMission)
            {
                levelSaveObject.Missions.LastMissionsCameraPositions.Add(location.ID, new(
                    (Vector2)ServiceLocator.Current.Get<CameraManager>().VirtualCameraPosition));
            }
            else if (MBSingleton<GraphManager>.Instance().LastZoneCameraPosition.ContainsKey(location.ID))
            {
                levelSaveObject.Missions.LastMissionsCameraPositions.Add(location.ID, new(
                    MBSingleton<GraphManager>.Instance().LastZoneCameraPosition[location.ID]));
            }
            
        }

        // Each entity is checked against all three types independently; link and zone schemas that
        // come back null are not saved.
        foreach (var entity in DataManager.GraphData.GraphEntities)
        {
            var node = entity as BaseNode;
            if (node != null)
            {
                levelSaveObject.Nodes.Add(node.ToSaveSchema());
            }

            var link = entity as BaseLink;
            if (link != null)
            {
                LinkSaveSchema linkSaveSchema = link.ToSaveSchema();
                if (linkSaveSchema != null)
                {
                    levelSaveObject.Links.Add(linkSaveSchema);
                }
            }

            var resourceZone = entity as BaseResourceZone;
            if (resourceZone != null)
            {
                ResourceZoneSaveSchema resourceZoneSaveSchema = resourceZone.ToSaveSchema();
                if (resourceZoneSaveSchema != null)
                {
                    levelSaveObject.RenovationResourceZones.Add(resourceZoneSaveSchema);
                }
            }
        }

        levelSaveObject.Quests = ServiceLocator.Current.Get<QuestManager>().ToSaveSchema();

        levelSaveObject.UnlockedTiers = DataManager.GraphData.UnlockedTiers.Select(t => t.ID).ToList();

        levelSaveObject.Researches = ServiceLocator.Current.Get<ResearchManager>().ToSaveSchema();
        
        // This call also advances the statistics' recorded-time mark, so each save adds only the
        // time since the previous save.
        levelSaveObject.PlayerStatistic = ServiceLocator.Current.Get<PlayerStatisticManager>().ToSaveSchema();

        return levelSaveObject;
    }
}

/*
 * Installs the given data storage and graph data into DataManager. It then deserialises every text
 * asset under Resources/Configs/LevelConfigs as a level config, sets game speed to 1x and logs the
 * available content ID before completing.
 */
using CALLENEX.Data;
using Newtonsoft.Json;
using Tokyo.Command;
using UnityEngine;

public class LoadDataCommand : BaseCommand
{
    private const string CONFIG_PREFIX = "Configs";
    
    private readonly DataStorage _dataStorage;
    private readonly GraphData _graphData;

    public LoadDataCommand(DataStorage dataStorage, GraphData graphData)
    {
        _dataStorage = dataStorage;
        _graphData = graphData;
    }

    protected override void ExecInternal()
    {
        // The storages are installed first, ahead of the config loading and speed change that also
        // go through DataManager.
        DataManager.SetDataStorages(_dataStorage, _graphData);
        LoadAllLevelConfigs();
        GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Speed1x);

        // A null AvailableContent is logged as pc_prod.
        if (_dataStorage.AvailableContent == null)
        {
            Debug.Log("[CALLENEX] Available Content: pc_prod");
        }
        else
        {
            Debug.Log($"[CALLENEX] Available Content: {_dataStorage.AvailableContent.ID}"); 
        }

        NotifyComplete();
    }
    private void LoadAllLevelConfigs()
    {
        // An empty folder yields an empty array, so no level configs are loaded; each asset's text
        // is parsed with Newtonsoft into a LevelSaveSchema.
        TextAsset[] configs = Resources.LoadAll<TextAsset>($"{CONFIG_PREFIX}/LevelConfigs/");

        foreach (var config in configs)
        {
            DataManager.LoadLevelConfig(JsonConvert.DeserializeObject<LevelSaveSchema>(config.text));
        } 
    }
}

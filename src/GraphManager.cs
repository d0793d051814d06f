/*
 * Loads the saved level and rebuilds the node graph on a singleton, then serves spawning, payment
 * and spatial queries on the shared GraphData. Init creates the quest, research, maintenance and
 * statistic managers, registers them and the two serialized managers with ServiceLocator, and
 * collects child graph entities. It then restores state in a fixed order: global storage, resource
 * zones, nodes, storage mirrors, node saves, links, activation, camera positions, tiers and
 * researches. Event subscriptions come last, and Dispose tears everything down and unregisters the
 * same six services. A static flag with its event lets other code lock global changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALLENEX;
using CALLENEX.Data;
using static CALLENEX.Data.DataStorage;
using CALLENEX.Quests;
using CALLENEX.Services;
using CALLENEX.SoundText;
using Tokyo;
using Tokyo.Math.Collisions;
using UnityEngine;

public class GraphManager : MBSingleton<GraphManager>
{
    /// <summary>
    /// Raised by LockChanges with the new lock state.
    /// </summary>
    public static Action<bool> OnGlobalChangesLockChange;
    private const float SNAP_STEP = 2f;
    
    [SerializeField] private GraphData GraphData;

    private UIManager _uiManager;
    private QuestManager _questManager;
    private MaintenanceManager _maintenanceManager;
    private CALLENEX.Research.ResearchManager _researchManager;
    private PlayerStatisticManager _playerStatisticManager;
    
    [Space(10)]
    [SerializeField] private GameObject _emptyNodePrefab;
    [SerializeField] private GameObject _linkPrefab;
    [SerializeField] private ResourceZoneManager _resourceZoneManager;
    [SerializeField] private SoundTextManager _soundTextManager;

    [SerializeField] private QuestDataSO _endGameQuest;
    
    [field: SerializeField] public List<LocationBoundsCollider> LocationColliders { get; private set; } = new List<LocationBoundsCollider>();
    public readonly Dictionary<string, Vector2> LastZoneCameraPosition = new Dictionary<string, Vector2>();

    public GameObject LinkPrefab => _linkPrefab;

    public static bool IsGlobalChangesLock { get; private set; }

    #region Values
    
    /// <summary>
    /// Rounds each axis to the nearest multiple of 1 / SNAP_STEP (0.5) and sets z to 0 by building
    /// a Vector2. Example: x 1.3 becomes 2.6, rounds to 3 and gives 1.5. Mathf.Round sends halves
    /// to the even number, so 0.25 becomes 0.5, rounds to 0 and gives 0.
    /// </summary>
    public static Vector3 SnapPosition(Vector3 target)
    {
        return new Vector2(Mathf.Round(target.x * SNAP_STEP) / SNAP_STEP,
            Mathf.Round(target.y * SNAP_STEP) / SNAP_STEP);
    }
    
    #endregion

    #region Public methods

    public void Init(UIManager uiManager, AchievementsManager achievementsManager, AnalyticsManager analyticsManager)
    {
        LevelSaveSchema schema = SaveManager.Load();
        // GraphData is initialized from the schema before any entity is added to it.
        GraphData.Init(schema);

        _maintenanceManager = new MaintenanceManager(this);
        _questManager = new QuestManager();
        _researchManager = new CALLENEX.Research.ResearchManager(_questManager, achievementsManager);
        _playerStatisticManager = new PlayerStatisticManager();
        
        ServiceLocator.Current.Register(_questManager);
        ServiceLocator.Current.Register(_researchManager);
        ServiceLocator.Current.Register(_resourceZoneManager);
        ServiceLocator.Current.Register(_soundTextManager);
        ServiceLocator.Current.Register(_maintenanceManager);
        ServiceLocator.Current.Register(_playerStatisticManager);

        _uiManager = uiManager;
        
        // Collects the entities already placed under this object; the nodes and links restored
        // below are spawned after this pass.
        foreach (BaseGraphEntity graphEntity in GetComponentsInChildren<BaseGraphEntity>())
        {
            GraphData.AddEntity(graphEntity);
        }

        // Quest, research and statistic saves are applied before the graph is rebuilt.
        _questManager.ApplySave(schema.Quests);
        _researchManager.ApplySave(schema.Researches);
        _playerStatisticManager.ApplySave(schema.PlayerStatistic);

        LoadDataFromLevelConfig(schema);
        
        // Zones load before nodes, so their tiles and colliders already exist when nodes are
        // spawned and activated.
        LoadResourcesZones(schema);
        
        LoadNodes(schema);
        // Mirrors and node saves run as two separate passes over every node, and only after all
        // nodes are spawned. This way the later passes can look up any node by ID, whatever its
        // position in the save list.
        ApplyStorageMirrors(schema);
        ApplyNodesSave(schema);
        // Links are restored only after the nodes exist.
        LoadLinks(schema);
        
        ActivateEntities();
        LoadCameraPosition(schema);
        LoadUnlockedTiers(schema);
        // Saved researches are replayed by calling OnResearchComplete directly, which raises
        // storage limits for each completed research.
        LoadGraphResearches(schema);

        // Resumes at the end of the frame, after Init has returned.
        StartCoroutine(UpdateNodesResourceZoneInRadius());

        _uiManager.Init();
        _questManager.Init(analyticsManager, achievementsManager);
        _soundTextManager.Init();
        
        // Subscribed after loading, so the replay above is the only path by which saved researches
        // reach OnResearchComplete.
        _researchManager.OnResearchComplete += OnResearchComplete;
        _questManager.OnQuestComplete += OnQuestComplete;

        if (SaveManager.IsFreshStart)
        {
            _playerStatisticManager.SetSessionFirstLaunch();
        }
    }

    /// <summary>
    /// Unsubscribes from the research and quest events before those two managers are disposed,
    /// then removes every service that Init registered.
    /// </summary>
    public void Dispose()
    {
        // Graph entities are disposed first, then the UI and the managers.
        foreach (BaseGraphEntity graphEntity in GraphData.GraphEntities)
        {
            graphEntity.Dispose();
        }

        _uiManager.Dispose();
        _maintenanceManager.Dispose();
        _soundTextManager.Dispose();
        
        _researchManager.OnResearchComplete -= OnResearchComplete;
        _questManager.OnQuestComplete -= OnQuestComplete;
        
        _questManager.Dispose();
        _researchManager.Dispose();
        
        ServiceLocator.Current.Unregister(_questManager);
        ServiceLocator.Current.Unregister(_researchManager);
        ServiceLocator.Current.Unregister(_resourceZoneManager);
        ServiceLocator.Current.Unregister(_soundTextManager);
        ServiceLocator.Current.Unregister(_maintenanceManager);
        ServiceLocator.Current.Unregister(_playerStatisticManager);
    }
    
    private void LoadDataFromLevelConfig(LevelSaveSchema schema)
    {
        // Copies only those amounts whose location key and stuff type already exist in
        // GraphData.GlobalStuffStorage; other saved entries are ignored.
        foreach (KeyValuePair<string, Dictionary<string, int>> keyPair in schema.GlobalStuffStorage)
        {
            foreach ((string key, int amount) in keyPair.Value)
            {
                StuffType type = DataManager.GetConfig<StuffType>(key);
                if (GraphData.GlobalStuffStorage.ContainsKey(keyPair.Key) && GraphData.GlobalStuffStorage[keyPair.Key].ContainsKey(type))
                {
                    GraphData.GlobalStuffStorage[keyPair.Key][type] = schema.GlobalStuffStorage[keyPair.Key][key];
                }
            }
        }
    }

    private void LoadResourcesZones(LevelSaveSchema schema)
    {
        // Only renovated zones are restored. Each one gets its collider refreshed and enabled,
        // even when the save has no entry for it.
        foreach (BaseResourceZone rz in _resourceZoneManager.ResourceZones.Where(i => i.Config.IsRenovated))
        {
            ResourceZoneSaveSchema saveSchema = schema.RenovationResourceZones.Find(i => i.ID == rz.Config.ID);
            if (saveSchema != null)
            {
                rz.ApplySave(saveSchema);
            }

            rz.UpdateColliderAfterLoad();
        }
    }
    
    private void LoadNodes(LevelSaveSchema schema)
    {
        foreach (NodeSaveSchema nodeSaveSchema in schema.Nodes)
        {
            SpawnNode(nodeSaveSchema);
        }
    }

    private void ApplyStorageMirrors(LevelSaveSchema schema)
    {
        foreach (NodeSaveSchema nodeSaveSchema in schema.Nodes)
        {
            BaseNode baseNode = GraphData.GetNodeByEntityID(nodeSaveSchema.ID);
            // A saved ID with no spawned node is skipped.
            baseNode?.ApplyStorageMirrors(nodeSaveSchema);
        }
    }
    
    private void ApplyNodesSave(LevelSaveSchema schema)
    {
        foreach (NodeSaveSchema nodeSaveSchema in schema.Nodes)
        {
            BaseNode baseNode = GraphData.GetNodeByEntityID(nodeSaveSchema.ID);
            baseNode?.ApplySave(nodeSaveSchema, schema);
        }
    }

    private void LoadLinks(LevelSaveSchema schema)
    {
        foreach (LinkSaveSchema linkSchema in schema.Links)
        {
            // Each saved link gets a freshly spawned link object, and its save data is then
            // applied to that object.
            BaseLink link = SpawnLink();
            link?.ApplySave(linkSchema);
        }
    }

    private void ActivateEntities()
    {
        // Activation runs in three passes: working non-storage constructions first, then every
        // link, then storage constructions whose node is working. The cast filter keeps storages
        // out of the first pass.
        foreach (BaseNode node in GraphData.GraphNodes.Where(node => node.Construction as StorageConstruction == null))
        {
            if (node.Generator.State == NodeGeneratorStateType.Work)
            {
                node.Construction.Activate();
            }
        }

        foreach (BaseGraphEntity entity in GraphData.GraphEntities)
        {
            (entity as BaseLink)?.Activate();
        }
        
        foreach (StorageConstruction storage in GraphData.GetConstructionByType<StorageConstruction>())
        {
            if (storage.BaseNode.Generator.State == NodeGeneratorStateType.Work)
            {
                storage.Activate();
            }
        }
    }

    private void LoadCameraPosition(LevelSaveSchema schema)
    {
        foreach (KeyValuePair<string, Vector2SaveSchema> keyPair in schema.Missions.LastMissionsCameraPositions)
        {
            SetLastLocationCameraPosition(keyPair.Key, keyPair.Value.ToVector2());
        }
    }

    private void LoadUnlockedTiers(LevelSaveSchema schema)
    {
        foreach (string tierID in schema.UnlockedTiers)
        {
            GraphData.UnlockedTiers.Add(DataManager.GetConfig<TierData>(tierID));
        }
    }
    
    private void LoadGraphResearches(LevelSaveSchema schema)
    {
        foreach (string researchID in schema.Researches.CompleteResearches)
        {
            OnResearchComplete(DataManager.GetConfig<CALLENEX.Research.ResearchConfigSO>(researchID));
        }
    }

    private IEnumerator UpdateNodesResourceZoneInRadius()
    {
        // WaitForEndOfFrame resumes after the current frame has rendered.
        yield return new WaitForEndOfFrame();

        GraphData.GraphNodes
            .Select( i => i.Construction as BaseResourceZonesConstruction)
            .Where( i => i != null)
            .ToList()
            .ForEach( i => i.UpdateResourceZoneInRadius());
    }


    public void SpawnNode(ConstructionData config)
    {
        // Example: a config with ID Mine gives "Mine_" followed by a new GUID.
        string nodeID = $"{config.ID}_{Guid.NewGuid().ToString()}";
        // Places the node at the snapped mouse position, then hands it the config through
        // BuildInit.
        BaseNode node = SpawnNode(SnapPosition(InputManager.MouseScreenPosition), nodeID);
        
        node.Generator.BuildInit(config);
    }

    private void SpawnNode(NodeSaveSchema nodeSaveSchema)
    {
        ConstructionData config = DataManager.GetConfig<ConstructionData>(nodeSaveSchema.ConfigID);
        Vector2 pos = nodeSaveSchema.Position.ToVector2();
        // Loaded nodes keep their saved ID, so the later passes that look nodes up by
        // nodeSaveSchema.ID find them.
        string nodeID = nodeSaveSchema.ID;
        
        BaseNode node = SpawnNode(pos, nodeID);
        
        node.Generator.FromSaveInit(config, nodeSaveSchema);
    }

    private BaseNode SpawnNode(Vector2 position, string id)
    {
        // Nodes are parented to this object and named after their ID.
        GameObject nodeGO = Instantiate(_emptyNodePrefab, position, Quaternion.identity, transform);
        BaseNode node = nodeGO.GetComponent<BaseNode>();
        
        node.ID = id;
        nodeGO.gameObject.name = node.ID;

        return node;
    }

    public BaseLink SpawnLink()
    {
        GameObject linkGO = Instantiate(LinkPrefab, transform);
        BaseLink link = linkGO.GetComponent<BaseLink>();
        
        // Links get a "Link_" prefix plus a new GUID before Init runs.
        link.ID = "Link_" + Guid.NewGuid().ToString();
        linkGO.name = link.ID;
        
        link.Init();
        
        return link;
    }

    public bool PayForNode(ConstructionData nodeConfig)
    {
        // All costs are checked before any is deducted, so resources are either fully paid or left
        // untouched.
        if (!GraphData.IsGlobalStuffEnough(GraphData.CurrentLocation, nodeConfig.CostList))
        {
            return false;
        }

        foreach (CostElement costElement in nodeConfig.CostList)
        {
            GraphData.DescStuff(GraphData.CurrentLocation, costElement.Stuff, costElement.Amount);
        }

        return true;
    }
    
    public static void LockChanges(bool isLock)
    {
        // The flag is static, so every caller shares the same lock state.
        IsGlobalChangesLock = isLock;
        OnGlobalChangesLockChange?.Invoke(isLock);

    }
    
    public void SetCurrentLocation(LocationData location)
    {
        GraphData.CurrentLocation = location;
    }
    
    private Collider2D GetLocationCollider(LocationData location)
    {
        // List.Find returns a default struct when no entry matches, so an unlisted location yields
        // a null collider.
        return LocationColliders.Find(i => i.Location == location).Collider;
    }

    public Collider2D GetCurrentLocationCollider()
    {
        return GetLocationCollider(GraphData.CurrentLocation);
    }
    
    public bool IsConstructionInsideStorageRadius(BaseConstruction baseConstruction)
    {
        // Only storages whose node is working count. A construction is inside when its node
        // rectangle overlaps a storage's influence circle.
        return GraphData.GetConstructionByType<StorageConstruction>()
            .FindAll(i => i.BaseNode.IsWorkState)
            .Any(i => TokyoCollisions.CircleRectangle(i.BaseNode.Center, i.Config.InfluenceRadius, baseConstruction.BaseNode.NodeRect));
    }
    
    public void StartProductionInRadius(Vector2 position, float radius)
    {
        // Uses the strict distance from each node's transform position to the centre.
        // GetNodesInRadius instead tests whether the circle overlaps node bounds.
        var nodes = GraphData.GraphNodes.FindAll(node => Vector2.Distance(position, node.transform.position) < radius);

        foreach (BaseNode node in nodes)
        {
            if (node.Generator.State == NodeGeneratorStateType.Work)
            {
                node.Construction.OnStorageBuild();
            }
        }
    }

    public void GetNodesInRadius(Vector2 circleCenter, float circleRadius, ref List<BaseNode> inRadiusNodes)
    {
        // The ref list is replaced with a new list rather than filled.
        inRadiusNodes = GraphData.GraphNodes.FindAll(node =>
            TokyoCollisions.CircleRectangle(circleCenter, circleRadius, node.NodeBounds));
    }
    
    public IEnumerable<BaseConstruction> GetCurrentLocationGameplayNodes()
    {
        // The query is lazy, so it is re-evaluated on every enumeration.
        return GraphData.GraphNodes.Select(i => i.Construction).Where(i => i.Config.IsGameplayNode && i.Location == GraphData.CurrentLocation && i.BaseNode.Generator.State == NodeGeneratorStateType.Work);
    }

    public void ShowAllStorageRadius(bool isShow)
    {
        foreach (StorageConstruction storageConstruction in GraphData.GetConstructionByType<StorageConstruction>())
        {
            storageConstruction.ShowRadius(isShow);
        }
    }

    public void HighlightAllStorageRadius(bool isHighlight)
    {
        foreach (StorageConstruction storageConstruction in GraphData.GetConstructionByType<StorageConstruction>())
        {
            storageConstruction.HighlightRadius(isHighlight);
        }
    }
    public void SetLastLocationCameraPosition(string locationID, Vector2 pos)
    {
        // Overwrites an existing entry for the location, or adds a new one.
        if (LastZoneCameraPosition.ContainsKey(locationID))
        {
            LastZoneCameraPosition[locationID] = pos;
            return;
        }

        LastZoneCameraPosition.Add(locationID, pos);
    }

    public Vector2 GetLastZoneCameraPosition(LocationData location)
    {
        if (LastZoneCameraPosition.ContainsKey(location.ID))
        {
            return LastZoneCameraPosition[location.ID];
        }

        // Locations with no remembered position fall back to their configured start position.
        return location.StartCameraPosition;
    }

    private void OnResearchComplete(CALLENEX.Research.ResearchConfigSO config)
    {
        foreach (ZoneStorageCapacityResearches researchesStorage in DataManager.DataStorage.ResearchesStorageCapacity)
        {
            if (researchesStorage.Researches.Contains(config))
            {
                // The value is truncated to int, so 2.9 adds 2. A research listed for several
                // locations raises the limit of each one.
                GraphData.IncreaseGlobalStorageLimit(researchesStorage.Location, (int)config.Value);
            }
        }
    }

    private void OnQuestComplete(QuestDataSO quest)
    {
        // Only the configured end-game quest triggers EndGameCommand.
        if (quest != _endGameQuest)
        {
            return;
        }

        new EndGameCommand().Execute();
    }
    
    #endregion
    
    #region Internal structures

    /// <summary>
    /// Pairs a location with the collider that marks its bounds; entries come from the serialized
    /// LocationColliders list.
    /// </summary>
    [Serializable]
    public struct LocationBoundsCollider
    {
        public LocationData Location;
        public Collider2D Collider;
    }
    
    #endregion
}

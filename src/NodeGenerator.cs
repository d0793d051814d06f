/*
 * Controls one node from placement to work. BuildInit starts it in Cursor, where Update makes it
 * follow the mouse and shows overlap and maintenance-radius feedback. A left click that is not
 * overlapped pays for the node and starts building. Right click, Escape or a global lock destroys
 * the node instead. FromSaveInit rebuilds the state from a save as Locked, Work or
 * UnderConstruction, and ApplySave then restores build progress. Every change goes through
 * SetState, which updates the view and raises OnStateChange. The handlers on that event activate
 * the construction, notify quests and count nodes built, and each one unsubscribes itself once its
 * state is reached.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Graph;
using CALLENEX.Quests;
using Tokyo;
using Tokyo.Math;
using UnityEngine;
using System;
using UnityEngine.InputSystem;

public class NodeGenerator : MonoBehaviour
{
    private ConstructionData _config;
    private Action<NodeGeneratorStateType> OnStateChange;
    [Header("Resources")] [SerializeField] private BaseNode _baseNode;
    [SerializeField] private GameObject _defaultPin;
    [Header("Objects")] [SerializeField] private BoxCollider2D _collider;
    
    private Vector2 _nodeSize;
    
    public TokyoLerp BuildLerp { get; private set; }
    public NodeGeneratorStateType State { get; private set; }

    public void BuildInit(ConstructionData config)
    {
        _config = config;
        // Cursor is raised before the handlers below are added, so they only see later states:
        // GeneratorStateChanged acts when Work is reached, and GeneratorStateChangedFromBuild
        // increments the built-nodes statistic once.
        SetState(NodeGeneratorStateType.Cursor);
        OnStateChange += GeneratorStateChanged;
        OnStateChange += GeneratorStateChangedFromBuild;
    }

    public void FromSaveInit(ConstructionData config, NodeSaveSchema nodeSaveSchema)
    {
        _config = config;
        SetState(NodeGeneratorStateType.Cursor);
        
        // A progress of exactly 0 is read as a finished node. Any other value means the node was
        // still being built and continues as UnderConstruction.
        if (nodeSaveSchema.BuildProgress == 0f)
        {
            if (!DataManager.IsAvailableContent(config) ||
                config.UnlockByQuest != null && !config.UnlockByQuest.IsComplete)
            {
                // The handler is added after SetState(Locked) has raised the event, so it only
                // runs on the later quest-driven change to Work, which then activates the
                // construction.
                SetState(NodeGeneratorStateType.Locked);
                OnStateChange += GeneratorStateChanged;
                return;
            }
            // No handler is subscribed on this path, so a loaded working node does not activate
            // its construction, send the quest event or increment the statistic here.
            SetState(NodeGeneratorStateType.Work);
        }
        else
        {
            SetState(NodeGeneratorStateType.UnderConstruction);
            // Subscribed after the event is raised, so the handler acts only when the build lerp
            // finishes and moves the node to Work. The built-nodes count is not incremented on
            // this path.
            OnStateChange += GeneratorStateChanged;
        }
    }

    private void OnDestroy()
    {
        BuildLerp?.Stop();
        BuildLerp = null;
        OnStateChange -= GeneratorStateChanged;
        OnStateChange -= GeneratorStateChangedFromBuild;
        // Removing a handler that was never added is harmless for both the event and the quest
        // callback, so these unsubscriptions run no matter which init path was taken.
        if (_baseNode.Construction.Config.UnlockByQuest != null)
        {
            _baseNode.Construction.Config.UnlockByQuest.OnQuestComplete -= OnUnlockedQuestComplete;
        }
    }
    
    private void GeneratorStateChanged(NodeGeneratorStateType newState)
    {
        // Work and Locked both end this handler's subscription, so Locked nodes only act again
        // through OnUnlockedQuestComplete.
        if (newState is NodeGeneratorStateType.Work or NodeGeneratorStateType.Locked)
        {
            OnStateChange -= GeneratorStateChanged;
        }

        if (newState == NodeGeneratorStateType.Work)
        {
            _baseNode.Construction.Activate();
            ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.Build, _config, _baseNode.Construction.Location);
        }
    }

    private void GeneratorStateChangedFromBuild(NodeGeneratorStateType newState)
    {
        if (newState != NodeGeneratorStateType.Work)
        {
            return;
        }
        OnStateChange -= GeneratorStateChangedFromBuild;
        ServiceLocator.Current.Get<PlayerStatisticManager>().NodesBuiltInc();
    }

    private void SetState(NodeGeneratorStateType stateType)
    {
        State = stateType;
        _baseNode.View.SetGeneratorState(State, _config);
        _baseNode.View.SetShadow(stateType == NodeGeneratorStateType.Cursor);

        switch (stateType)
        {
            case NodeGeneratorStateType.Cursor:
                // The collider and drag offset both come from the config's centre, so the cursor
                // grabs the node at that point.
                _nodeSize = _config.NodeSize;
                _collider.size = _nodeSize;
                _collider.offset = _config.Center;
                _baseNode.SetDragMouseOffset(new Vector3(-_config.Center.x, -_config.Center.y));
                // The construction component is added here, so every node has its construction
                // before any later state uses _baseNode.Construction.
                _baseNode.SetBaseConstruction(AddConstructionByBehaviourGroup(_config));
                _baseNode.View.Init();
                OnStateChange?.Invoke(State);
                break;
            
            case NodeGeneratorStateType.UnderConstruction:
                BuildLerp = new TokyoLerp(_config.BaseConstructionTime, maxProgress: 1);
                BuildLerp.OnLerpUpdate += lrp =>
                {
                    // The percent is truncated, so a progress of 0.456 shows 45.
                    var progressPercent = (int)(lrp.Progress * 100);
                    _baseNode.View.UpdateUnderConstructionProgressText(progressPercent);
                };
                BuildLerp.OnLerpEnd += lrp =>
                {
                    // The lerp's end moves the node to Work, which spawns its pins and fires the
                    // Work handlers.
                    SetState(NodeGeneratorStateType.Work);
                    BuildLerp = null;
                };
                OnStateChange?.Invoke(State);
                break;

            case NodeGeneratorStateType.Work:
                GeneratePins(_config.PinsIn, _config.PinsOut);
                OnStateChange?.Invoke(State);
                break;

            case NodeGeneratorStateType.Locked:
                ShowPins(false);
                OnStateChange?.Invoke(State);
                // A locked node only waits for a quest that is set and not yet complete. A node
                // locked for other reasons is not moved out of Locked here.
                if (_config.UnlockByQuest != null && !_config.UnlockByQuest.IsComplete)
                {
                    _config.UnlockByQuest.OnQuestComplete += OnUnlockedQuestComplete;
                }
                break;
        } // switch

        // Runs after every transition, so storage radii are shown only while the node is a cursor
        // and hidden as soon as it leaves that state.
        ShowAllStorageRadius(stateType == NodeGeneratorStateType.Cursor);
    }

    private void OnUnlockedQuestComplete(QuestDataSO quest)
    {
        // The handler removes itself before switching state, so a later completion event does not
        // call SetState again.
        quest.OnQuestComplete -= OnUnlockedQuestComplete;
        SetState(NodeGeneratorStateType.Work);
    }

    private void Update()
    {
        if (State == NodeGeneratorStateType.Cursor)
        {
            var isPositionUpdated = _baseNode.UpdateNodePositionByMouse();
            UpdateCursorColorByOverlap(_baseNode.IsOverlapped);
            if (isPositionUpdated)
            {
                var isConstructionInsideStorageRadius =
                    GraphManager.Instance().IsConstructionInsideStorageRadius(_baseNode.Construction);
                ShowOutOfMaintenanceRadiusStatusIcon(isConstructionInsideStorageRadius);
                HighlightAllStorageRadius(!isConstructionInsideStorageRadius);
            }

            var isLeftMouseDown = Mouse.current.leftButton.wasPressedThisFrame;
            var isRightMouseDown = Mouse.current.rightButton.wasPressedThisFrame;
            var isEscPress = Keyboard.current.escapeKey.wasPressedThisFrame;
            var isLeftCtrlPressed = Keyboard.current.leftCtrlKey.isPressed; 
                
            // An overlapped position ignores the click entirely. A failed payment destroys the
            // cursor node instead of starting the build.
            if (isLeftMouseDown && !_baseNode.IsOverlapped)
            {
                if (!GraphManager.Instance().PayForNode(_config))
                {
                    DestroyNode();
                    return;
                }
                
                SetState(NodeGeneratorStateType.UnderConstruction);
                _baseNode.CutOverlappedTiles();
                
                if (isLeftCtrlPressed)
                {
                    // Holding left Ctrl spawns another cursor node of the same config, so
                    // placement can continue. Without Ctrl, the highlight added while placing is
                    // removed.
                    GraphManager.Instance().SpawnNode(_baseNode.Construction.Config);
                }
                else
                {
                    HighlightAllStorageRadius(false);
                }
            }

            // Right click, Escape or a global change lock cancels placement, unless a placing click
            // in the same frame has already moved State on from Cursor.
            if (State == NodeGeneratorStateType.Cursor && (isRightMouseDown || isEscPress || GraphManager.IsGlobalChangesLock))
            {
                DestroyNode();
            }
        } // if
    }

    private void DestroyNode()
    {
        // Destroy takes effect at the end of the frame, so the radius calls below still run on
        // this object.
        Destroy(gameObject);
        ShowAllStorageRadius(false);
        HighlightAllStorageRadius(false);
    }
    
    private void ShowAllStorageRadius(bool isShow)
    {
        // Radii are shown for any node with a maintenance cost and for storages. Only non-storage
        // nodes with a maintenance cost highlight them or get the out-of-radius icon.
        if (_config.MaintenanceCost.Count > 0 || DataManager.Constructions.Storages.Contains(_config))
        {
            GraphManager.Instance().ShowAllStorageRadius(isShow);
        }
    }
    
    private void HighlightAllStorageRadius(bool isHighlight)
    {
        if (_config.MaintenanceCost.Count > 0 && !DataManager.Constructions.Storages.Contains(_config))
        {
            GraphManager.Instance().HighlightAllStorageRadius(isHighlight);   
        }
    }

    private void ShowOutOfMaintenanceRadiusStatusIcon(bool isInsideMaintenanceRadius)
    {
        if (_config.MaintenanceCost.Count > 0 && !DataManager.Constructions.Storages.Contains(_config))
        {
            _baseNode.View.ShowOutOfMaintenanceRadiusStatusIcon(!isInsideMaintenanceRadius);
        }
        else _baseNode.View.ShowOutOfMaintenanceRadiusStatusIcon(false);
    }

    private void GeneratePins(List<PinConfig> inPins, List<PinConfig> outPins)
    {
        foreach (var pin in inPins)
        {
            // The pin's index in its own list selects its slot along the node's width, with in and
            // out pins placed separately.
            SpawnPin(pin, NodeHelper.GetPinNodePosition(PinType.In, inPins.IndexOf(pin), _nodeSize.x));
        }

        foreach (var pin in outPins)
        {
            SpawnPin(pin, NodeHelper.GetPinNodePosition(PinType.Out, outPins.IndexOf(pin), _nodeSize.x));
        }
    }

    private BaseConstruction AddConstructionByBehaviourGroup(ConstructionData config)
    {
        BaseConstruction currentConstruction;

        // Each behaviour group maps to one construction component. Any group not listed falls back
        // to BaseConstruction.
        switch (config.ConstructionBehaviourGroup)
        {
            case ConstructionBehaviourGroupType.BaseConstruction:
                currentConstruction = gameObject.AddComponent<BaseConstruction>();
                break;
            case ConstructionBehaviourGroupType.Storage:
                currentConstruction = gameObject.AddComponent<StorageConstruction>();
                break;
            case ConstructionBehaviourGroupType.Mission:
                currentConstruction = gameObject.AddComponent<MissionConstruction>();
                break;
            case ConstructionBehaviourGroupType.ResourceZonesConstruction:
                currentConstruction = gameObject.AddComponent<BaseResourceZonesConstruction>();
                break;
            case ConstructionBehaviourGroupType.CutGrain:
                currentConstruction = gameObject.AddComponent<ForesterConstruction>();
                break;
            case ConstructionBehaviourGroupType.PlantingGathering:
                currentConstruction = gameObject.AddComponent<FarmConstruction>();
                break;
            case ConstructionBehaviourGroupType.GrowingShearing:
                currentConstruction = gameObject.AddComponent<SheepFarmConstruction>();
                break;
            default:
                currentConstruction = gameObject.AddComponent<BaseConstruction>();
                break;
        } // switch

        currentConstruction.Init(config, _baseNode);
        return currentConstruction;
    }

    private void SpawnPin(PinConfig pinConfig, Vector2 pos)
    {
        // The clone gets the template's parent and keeps the template's local z, so only its x and
        // y come from pos.
        var spawnedPin = Instantiate(_defaultPin, _defaultPin.transform.parent);
        spawnedPin.transform.localPosition = new Vector3(pos.x, pos.y, spawnedPin.transform.localPosition.z);
        var pin = spawnedPin.GetComponent<BasePin>();
        // The clone is active while AddPin registers it and is hidden afterwards if its config is
        // locked.
        spawnedPin.SetActive(true);
        _baseNode.AddPin(pin, pinConfig);
        if (!pinConfig.IsUnlocked) spawnedPin.SetActive(false);
    }

    private void ShowPins(bool isShow)
    {
        foreach (var pin in _baseNode.PinsList)
        {
            // A pin is only shown when both the request and its config allow it, so ShowPins(true)
            // still keeps locked pins hidden.
            pin.gameObject.SetActive(isShow && pin.Config.IsUnlocked);
        }
    }

    public void ShowPin(BasePin pin)
    {
        pin.gameObject.SetActive(true);
    }

    private void UpdateCursorColorByOverlap(bool isOverlap)
    {
        _baseNode.View.SetCursorOverlapState(isOverlap);
    }

    public void ApplySave(NodeSaveSchema nodeSaveSchema)
    {
        // Zero progress means nothing is restored. BuildLerp exists only when the node is under
        // construction.
        if (nodeSaveSchema.BuildProgress == 0f) return;
        BuildLerp?.SetProgress(nodeSaveSchema.BuildProgress);
    }
}

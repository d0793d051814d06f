/*
 * Manages one connection between an out pin and an in pin: a two-point spline the player drags out
 * of a pin, drops on a target pin, and can later grab and re-drag from either end. Each point move
 * goes through SetPointPosition, which rebuilds the clipped collider and then, at end of frame,
 * runs CheckOverlap to collect blocking colliders, removable resource-zone tiles and overlapped
 * nodes. Once Connect has filled Pins, TransferStuff starts the follower, and OnFollowerPathDone
 * or AbortTransfer releases the in-storage reservation and notifies the constructions. After the
 * water research, water no longer blocks the link but charges _buildCost; SpendCost and ReturnCost
 * move it under the _isPaidOff flag. ToSaveSchema and ApplySave persist the endpoints, stuff type,
 * paid flag and follower progress.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using DG.Tweening;
using CALLENEX.Audio;
using CALLENEX.Graph;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.Data;
using Newtonsoft.Json;
using Tokyo;
using UniRx;

/// <summary>
/// Init must run before Activate and before any drag, because those paths read the managers Init
/// fetches from the service locator.
/// </summary>
public class BaseLink : BaseGraphEntity, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Speed values passed to Follower.UpdateFollowerModifiers; the water value is a quarter of the
    /// base one.
    /// </summary>
    private const float FOLLOWER_BASE_SPEED = 1f;
    private const float FOLLOWER_WATER_BASE_SPEED = 0.25f;
    
    /// <summary>
    /// Renderer widths that OnHoverLinkChange interpolates between for hover progress 0 and 1.
    /// </summary>
    private const float NORMAL_LINK_SIZE = 0.1f;
    private const float HOVER_LINK_SIZE = 0.15f;
    
    /// <summary>
    /// Collider widths that OnHoverLinkChange interpolates between, so the hit area grows along
    /// with the drawn link.
    /// </summary>
    private const float NORMAL_LINK_COLLIDER_SIZE = 0.30f;
    private const float HOVER_LINK_COLLIDER_SIZE = 0.50f;
    
    private const float HOVER_LINK_TIME = 0.2f;

    [SerializeField] private GraphData _graphData;
    [SerializeField] private MouseOverPinData _mouseOverPinData;
    
    #region Spline

    [Space]
    [SerializeField] private SplineComputer _computer;
    [SerializeField] private PolygonColliderGenerator _colliderGenerator;
    
    [SerializeField] private PolygonCollider2D _linkCollider;

    [Header("Overlap")]
    [SerializeField] private ContactFilter2D _overlapFilter;
    
    [Header("Cost")]
    [SerializeField] protected CostElement _buildCost;

    [SerializeField] private ResourceZoneDataSO _waterResourceZoneConfig;
    [SerializeField] private ResearchConfigSO _waterLinkResearchConfig;

    /// <summary>
    /// Pin a new link was dragged out of while it is still unconnected; Connect clears it, so
    /// UpdateLinkVisualStatus refreshes its corner only during that first drag.
    /// </summary>
    private BasePin _spawnedPin;
    private BasePin _disconnectFromPin;

    /// <summary>
    /// Recomputed only in ModifyOverlapCollidersList, which runs only while IsWaterLink holds.
    /// </summary>
    private bool _isOverlapWater;

    private float _linkLength;

    private TokyoLerp _hoverAnimationLerp;

    private ResourceZoneManager _resourceZoneManager;
    private ResearchManager _researchManager;
    private QuestManager _questManager;
    private AudioManager _audioManager;
    private PlayerStatisticManager _playerStatisticManager;
    
    public List<BasePin> Pins { get; } = new List<BasePin>();

    /// <summary>
    /// Filled by Physics2D.OverlapCollider; after CheckOverlap it keeps only blocking colliders,
    /// because water zones (after the research) and zones with removable tiles are taken out, so
    /// IsOverlap means the link is blocked.
    /// </summary>
    private readonly List<Collider2D> _overlapCollidersList = new ();
    /// <summary>
    /// Configs of both constructions, captured on pointer down and sent as a disconnect quest event
    /// only if the drag ends over no pin.
    /// </summary>
    private readonly List<BaseDataSO> _disconnectedFromPins = new ();
    /// <summary>
    /// Resource zones mapped to the tiles under the link, filled by reference from the resource
    /// zone manager and consumed by CutOverlappedTiles.
    /// </summary>
    private Dictionary<BaseResourceZone, List<Vector3Int>> _overlappedTiles = new ();
    /// <summary>
    /// Nodes lying under the link whose mouse-up and destroy events trigger a new overlap check.
    /// </summary>
    private List<BaseNode> _overlappedNodes = new ();

    [field: SerializeField]
    public LinkView View { get; private set; }

    [field: SerializeField]
    public LinkFollower Follower { get; private set; }

    /// <summary>
    /// Both are null until Connect, and one of them is null while an end is detached during a
    /// re-drag.
    /// </summary>
    public BasePin InPin => Pins.FirstOrDefault(i => i.Config.PinType == PinType.In);
    public BasePin OutPin => Pins.FirstOrDefault(i => i.Config.PinType == PinType.Out);
    
    /// <summary>
    /// Point 0 always sits at the out end and point 1 at the in end, so dragging point 0 needs an
    /// Out target. For example, dragging from an In pin pins point 1 and drags point 0.
    /// </summary>
    private PinType _dragPointType => _dragPointIdx == 0 ? PinType.Out : PinType.In;
    private int _dragPointIdx = -1;
    
    public StuffType LinkStuffType { get; private set; }
    private bool IsTransferActive { get; set; }

    /// <summary>
    /// Snaps to the hovered pin's position, so the dragged end jumps onto a pin before the drop.
    /// </summary>
    private Vector3 CurrentDragPosition => _mouseOverPinData.Pin != null 
        ? _mouseOverPinData.Pin.transform.position 
        : InputManager.MouseWorldPosition;

    private bool IsOverlap => _overlapCollidersList.Count > 0;

    /// <summary>
    /// Depends only on global research state, so it changes for every link at once, not just for
    /// this one.
    /// </summary>
    private bool IsWaterLink => _researchManager.IsResearchComplete(_waterLinkResearchConfig);
    
    /// <summary>
    /// False in one case only: research done, link over water, not yet paid, and storage short. For
    /// example, cost 5 with 3 in storage makes this false, which tints the link and blocks
    /// IsReadyToTransfer.
    /// </summary>
    private bool IsPaidEnough => !IsWaterLink || !_isOverlapWater || _isPaidOff ||
                                _graphData.IsGlobalStuffEnough(_graphData.CurrentLocation, _buildCost);

    /// <summary>
    /// True while _buildCost is deducted; ReturnCost checks it so a refund happens once per
    /// payment.
    /// </summary>
    private bool _isPaidOff;

    [Header("Researches")]
    [SerializeField] private List<ResearchConfigSO> _researchSpeedModifiers = new ();

    #endregion

    public void Init()
    {
        Pins.Clear();

        View.InitMeshRenderer();

        if (_buildCost != null && _buildCost.Stuff != null)
        {
            View.SetCostText(_buildCost.Stuff.LocTerm());
        }

        // Collider clipping is deferred to end of frame here; ClipCollider also reruns on every
        // later point move.
        StartCoroutine(DelayedOnEnableClipCollider());

        _linkLength = _computer.CalculateLength();
        Follower.TextAlongSpline.UpdateLength(_linkLength);

        _resourceZoneManager = ServiceLocator.Current.Get<ResourceZoneManager>();
        _researchManager = ServiceLocator.Current.Get<ResearchManager>();
        _questManager = ServiceLocator.Current.Get<QuestManager>();
        _audioManager = ServiceLocator.Current.Get<AudioManager>();
        _playerStatisticManager = ServiceLocator.Current.Get<PlayerStatisticManager>();
        
        Follower.Init(_researchManager, _researchSpeedModifiers);
    }

    public void Activate()
    {
        _researchManager.OnResearchComplete += OnResearchComplete;
        
        Follower.OnPathDone += OnFollowerPathDone;
        Follower.OnTriggerEnter += OnFollowerTriggerEnter;
        Follower.OnTriggerExit += OnFollowerTriggerExit;
        
        _graphData.OnCurrentMissionZoneChanged += OnCurrentMissionZoneChanged;
        
        // ObserveReplace fires when an existing key's value changes in the storage of the location
        // current at activation. Only a rise of the cost's stuff matters: with cost 5, a change
        // from 3 to 6 while over water and unpaid triggers SpendCost. AddTo ties the subscription
        // to this component's lifetime.
        DataManager.GraphData.GlobalStuffStorage[_graphData.CurrentLocation.ID].ObserveReplace()
            .Subscribe(x =>
            {
                if (x.Key != _buildCost.Stuff)
                {
                    return;
                }

                if (x.NewValue <= x.OldValue)
                {
                    return;
                }

                if (!_isOverlapWater)
                {
                    return;
                }

                if (!_isPaidOff && _graphData.IsGlobalStuffEnough(_graphData.CurrentLocation, _buildCost))
                {
                    SpendCost();
                }
            })
            .AddTo(this);

        // Tells the out node's construction it gained a link of this stuff type; skipped while no
        // out pin is set.
        OutPin?.BaseNode.Construction.OnNodeConnected(LinkStuffType);
    }

    private IEnumerator DelayedOnEnableClipCollider()
    {
        yield return new WaitForEndOfFrame();
        
        ClipCollider();
    }

    public override void Dispose()
    {
        // Refunds a paid water cost first, so removing a link returns what it charged.
        ReturnCost();
        
        Follower.OnPathDone -= OnFollowerPathDone;
        Follower.OnTriggerEnter -= OnFollowerTriggerEnter;
        Follower.OnTriggerExit -= OnFollowerTriggerExit;

        _researchManager.OnResearchComplete -= OnResearchComplete;
        
        _graphData.OnCurrentMissionZoneChanged -= OnCurrentMissionZoneChanged;
        
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;

        UnsubscribeOnParentNodeDragComplete();
        // Passing false only unsubscribes and clears the overlapped node list.
        HandleOverlappedNodesSubscribes(false);
    }

    protected override void OnDestroy()
    {
        Dispose();
        
        base.OnDestroy();
    }

    private void OnResearchComplete(ResearchConfigSO config)
    {
        // Only researches in the modifier list change follower speed; others are ignored.
        if (_researchSpeedModifiers.Contains(config))
        {
            Follower.UpdateFollowerModifiers(FOLLOWER_BASE_SPEED);
        }
    }

    private void OnCurrentMissionZoneChanged(LocationData location)
    {
        // Any remaining pin identifies the construction, so text updates stay on only when that
        // construction is in the newly current location.
        var pin = Pins.Find(i => i != null);
        if (pin == null)
        {
            return;
        }

        Follower.TextAlongSpline.EnableUpdate(pin.BaseNode.Construction.Location == location);
    }

    private void UnsubscribeOnParentNodeDragComplete()
    {
        if (InPin != null)
        {
            InPin.BaseNode.OnMouseUpEvt -= OnParentNodeDragComplete;
        }

        if (OutPin != null)
        {
            OutPin.BaseNode.OnMouseUpEvt -= OnParentNodeDragComplete;
        }
    }

    public void SetPinnedPointByPin(BasePin pin)
    {
        _spawnedPin = pin;
        // Example: starting from an Out pin gives drag index 1, so point 0 is fixed at the pin and
        // point 1 follows the mouse.
        _dragPointIdx = pin.Config.PinType == PinType.Out ? 1 : 0;

        SetPointPosition(1 - _dragPointIdx, pin.transform.position);
        SetPointPosition(_dragPointIdx, InputManager.MouseWorldPosition);

        var otherPinType = pin.Config.PinType == PinType.In ? PinType.Out : PinType.In;
        // The spawn corner shows real storage space; the other corner is shown as available until
        // a target is known.
        View.SetCornerStatus(pin.Config.PinType, pin.HasStorageSpace(pin.Config.StuffType));
        View.SetCornerStatus(otherPinType, true);

        View.SetDragSpritePosition(CurrentDragPosition);
        View.SetDragSpriteActive(true, _dragPointIdx == 0);
    }

    public void UpdateDragPointByPin()
    {
        var position = CurrentDragPosition;

        SetPointPosition(_dragPointIdx, position);
        View.SetDragSpritePosition(position);
    }

    public void UpdatePointByNodeDrag(int pointID, Vector3 pos)
    {
        SetPointPosition(pointID, pos);
    }
    
    private void OnParentNodeDragComplete(BaseNode draggedNode)
    {
        // Tiles are cut first; the water payment steps below run only after the research.
        CutOverlappedTiles();
        
        if (!IsWaterLink)
        {
            return;
        }

        // Pays when over water and affordable. When over water but unaffordable, nothing is spent
        // and IsPaidEnough stays false.
        if (_isOverlapWater && IsPaidEnough)
        {
            View.ShowCost(false, false);
            SpendCost();
            return;
        }

        // A paid link moved off water gets its cost back.
        if (_isPaidOff && !_isOverlapWater)
        {
            ReturnCost();
        }
    }

    /// <summary>
    /// Same payment rules as after a node drag. It is called before Connect, so it reads only the
    /// water flags, not the pins.
    /// </summary>
    private void OnLinkConnected()
    {
        if (!IsWaterLink)
        {
            return;
        }

        if (_isOverlapWater && IsPaidEnough)
        {
            View.ShowCost(false, false);
            SpendCost();
            return;
        }

        if (_isPaidOff && !_isOverlapWater)
        {
            ReturnCost();
        }
    }

    private void SpendCost()
    {
        // Deducts from the location current at this moment; callers decide whether to pay.
        _graphData.DescStuff(_graphData.CurrentLocation, _buildCost);
        _isPaidOff = true;
    }

    private void ReturnCost()
    {
        if (!_isPaidOff)
        {
            return;
        }

        // The refund goes to the current location, which may differ from where the payment was
        // taken.
        _graphData.IncStuff(_graphData.CurrentLocation, _buildCost);
        _isPaidOff = false;
    }

    /// <summary>
    /// Linear scan that keeps the first strictly closer point, so ties go to the lower index.
    /// Example: the mouse 1 unit from point 0 and 3 from point 1 returns 0.
    /// </summary>
    private int GetNearestPointID()
    {
        var points = _computer.GetPoints();
        var id = 0;
        var dist = Vector2.Distance(InputManager.MouseWorldPosition, points[0].position);
        for (int i = 0; i < points.Length; i++)
        {
            var newDist = Vector2.Distance(InputManager.MouseWorldPosition, points[i].position);
            if (newDist < dist)
            {
                dist = newDist;
                id = i;
            }
        }

        return id;
    }

    /// <summary>
    /// Drop handling. A hovered pin connects only if stuff rules pass, its type matches the dragged
    /// end, no link between the two pins exists and nothing blocks the link. Any rejection, or a
    /// drop over empty space, detaches and destroys the link. Only the empty-space drop sends the
    /// disconnect quest event.
    /// </summary>
    public void CheckConnect(BasePin spawnPin)
    {
        View.SetDragSpriteActive(false);

        if (_mouseOverPinData.Pin != null)
        {
            var targetPin = _mouseOverPinData.Pin;

            if (targetPin == null || 
                !IsAvailableConnectionByRules(spawnPin, targetPin) ||
                targetPin.Config.PinType != _dragPointType || 
                IsLinkAlreadyCreated(spawnPin, targetPin) || 
                IsOverlap)
            {
                spawnPin.DisconnectLink(this);
                Destroy(gameObject);
                return;
            }

            // Snaps the end exactly onto the pin, which queues a fresh overlap check at the final
            // position.
            SetPointPosition(_dragPointIdx, targetPin.transform.position);
            
            OnLinkConnected();

            Connect(spawnPin, targetPin);

            Follower.TextAlongSpline.EnableUpdate(true);
            // Does nothing if the link is blocked; otherwise removes tiles under it in renovated
            // zones.
            CutOverlappedTiles();
            
            _audioManager.Play(SFXType.NodeLinkConnected);
            
            // InPin and OutPin are readable here only because Connect has added both pins.
            _questManager.SendEvent(QuestEventType.ConnectConstructions, 
                new List<BaseDataSO> {InPin.BaseNode.Construction.Config, OutPin.BaseNode.Construction.Config});
            
            _playerStatisticManager.LinksCreatedInc();
            
            if (IsWaterLink)
            {
                _questManager.SendEvent(QuestEventType.ConnectWaterLink, _graphData.CurrentLocation);
            }
            
            return;
        }

        if (_disconnectedFromPins.Count > 0)
        {
            _questManager.SendEvent(QuestEventType.DisconnectConstructions, _disconnectedFromPins);
        }

        spawnPin.DisconnectLink(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Example: Any with Any is rejected, type A with type B is rejected, A with Any and A with A
    /// are accepted.
    /// </summary>
    private bool IsAvailableConnectionByRules(BasePin spawnPin, BasePin targetPin)
    {
        var spawnStuffType = spawnPin.Config.StuffType;
        var targetStuffType = targetPin.Config.StuffType;
        
        if (spawnStuffType == DataManager.StuffTypes.Any && 
            targetStuffType == DataManager.StuffTypes.Any)
        {
            return false;
        }

        if (spawnStuffType != DataManager.StuffTypes.Any && 
            targetStuffType != DataManager.StuffTypes.Any &&
            spawnStuffType != targetStuffType)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Looks through the links of both pins for one whose pins are all among these two.
    /// </summary>
    private bool IsLinkAlreadyCreated(BasePin bornPin, BasePin targetPin)
    {
        var checkList = new List<BasePin> { bornPin, targetPin };

        return new List<BaseLink>(bornPin.Links.Union(targetPin.Links)).Any(link =>
            link.Pins.All(x => checkList.Any(y => y == x)));
    }

    private void Connect(BasePin spawnPin, BasePin targetPin)
    {
        _spawnedPin = null;
        // Both pins must be added before InPin and OutPin are used below.
        Pins.Add(spawnPin);
        Pins.Add(targetPin);
        
        // The spawn pin's type wins unless it is Any. For example, spawn Any with target A gives
        // A.
        LinkStuffType = spawnPin.Config.StuffType != DataManager.StuffTypes.Any
            ? spawnPin.Config.StuffType
            : targetPin.Config.StuffType;

        targetPin.SetLinkToPin(this);
        spawnPin.SetLinkToPin(this);

        // Each connected node's mouse-up reruns tile cutting and water payment after that node is
        // dragged.
        InPin.BaseNode.OnMouseUpEvt += OnParentNodeDragComplete;
        OutPin.BaseNode.OnMouseUpEvt += OnParentNodeDragComplete;

        View.SetCornerStatus(PinType.Out, OutPin.HasStorageSpace(LinkStuffType));
        View.SetCornerStatus(PinType.In, InPin.HasStorageSpace(LinkStuffType));

        Follower.SetTerm(LinkStuffType.LocTerm());
    }

    public void Demolish()
    {
        InPin.DisconnectLink(this);
        OutPin.DisconnectLink(this);

        Destroy(gameObject);
    }
    
    private BasePin DisconnectFromMouseNearestPin()
    {
        // Strict comparison, so an equal distance detaches the out pin.
        var nearestPin = (MouseToPinDistance(InPin) < MouseToPinDistance(OutPin)) ? InPin : OutPin;
        
        // Unsubscribes before removing the pin, while InPin and OutPin can still find both nodes.
        UnsubscribeOnParentNodeDragComplete();
        
        nearestPin.DisconnectLink(this);
        Pins.Remove(nearestPin);
        
        return nearestPin;
    }
    
    private float MouseToPinDistance(BasePin pin)
    {
        return Vector2.Distance(InputManager.MouseWorldPosition, pin.transform.position);
    }

    private void SetPointPosition(int pointID, Vector3 pos)
    {
        // Flattens z so every point lies in the 2D plane.
        pos.z = 0;
        var point = _computer.GetPoint(pointID);
        point.SetPosition(pos);
        _computer.SetPoint(pointID, point);
        
        // After the point, tangents, collider, cost label and a deferred overlap check all follow;
        // each call starts its own coroutine, so several checks can queue within one frame.
        SplineHelper.UpdateTangents(_computer);

        ClipCollider();
        View.UpdateCostPosition();
        StartCoroutine(CheckOverlap());
    }

    /// <summary>
    /// Sets both ends in one write; callers pass the out position first because point 0 is the out
    /// end.
    /// </summary>
    private void SetPointsPositionFromSave(Vector3 pos0, Vector3 pos1)
    {
        pos0.z = 0;
        pos1.z = 0;

        var splinePoints = _computer.GetPoints();
        
        splinePoints[0].SetPosition(pos0);
        splinePoints[1].SetPosition(pos1);
        
        _computer.SetPoints(splinePoints);

        SplineHelper.UpdateTangents(_computer);

        ClipCollider();
        View.UpdateCostPosition();
        StartCoroutine(CheckOverlap());
    }

    /// <summary>
    /// After end of frame, finds all colliders under the link, subscribes to overlapped nodes,
    /// drops water if researched, gathers removable tiles and drops their zones from the blocking
    /// list, then refreshes visuals. The flag, set when an overlapped node changes, also cuts tiles
    /// and notifies the out construction once no node overlaps.
    /// </summary>
    private IEnumerator CheckOverlap(bool cutAfterOverlap = false)
    {
        yield return new WaitForEndOfFrame();
        
        Physics2D.OverlapCollider(_linkCollider, _overlapFilter, _overlapCollidersList);
        
        // Runs before water and tile zones are removed, but only colliders with a BaseNode are
        // kept.
        HandleOverlappedNodesSubscribes(true);

        if (IsWaterLink)
        {
            ModifyOverlapCollidersList();
        }

        _resourceZoneManager.GetOverlappedRemovableTilesBySpline(_linkCollider, _overlapCollidersList, 
            ref _overlappedTiles);

        // A zone with removable tiles under the link does not block it; its tiles are cut later
        // instead.
        foreach (var overlapResourceZone in _overlappedTiles)
        {
            if (_overlapCollidersList.Contains(overlapResourceZone.Key.Collider))
            {
                _overlapCollidersList.Remove(overlapResourceZone.Key.Collider);
            }
        }

        UpdateLinkVisualStatus();

        if (cutAfterOverlap && _overlappedNodes.Count == 0)
        {
            CutOverlappedTiles();
            OutPin?.BaseNode.Construction.OnLinksAvailabilityChange(LinkStuffType);
        }
    }

    private void UpdateLinkVisualStatus()
    {
        // Tinted when blocked or unpaid.
        View.SetLinkOverlapColor(IsOverlap || !IsPaidEnough);

        // Corners are refreshed only when the link is clear and paid; otherwise they keep their
        // last state.
        if (!IsOverlap && IsPaidEnough)
        {
            if (_spawnedPin != null)
            {
                View.SetCornerStatus(_spawnedPin.Config.PinType,
                    _spawnedPin.HasStorageSpace(_spawnedPin.Config.StuffType));
            }

            if (OutPin != null)
            {
                View.SetCornerStatus(PinType.Out, OutPin.HasStorageSpace(LinkStuffType));
            }

            if (InPin != null)
            {
                View.SetCornerStatus(PinType.In, InPin.HasStorageSpace(LinkStuffType));
            }
        }

        if (IsWaterLink)
        {
            // The cost label appears only over water while unpaid; the second value reports
            // whether storage covers the cost.
            View.ShowCost(_isOverlapWater && !_isPaidOff, IsPaidEnough);
            View.UpdateCostPosition();
        }
    }

    /// <summary>
    /// Water stops being an obstacle only after the research. Every water zone found is removed
    /// from the list.
    /// </summary>
    private void ModifyOverlapCollidersList()
    {
        _isOverlapWater = false;
        
        // Iterates a copy, so entries can be removed from the live list inside the loop.
        foreach (var overlapCollider in _overlapCollidersList.ToList())
        {
            var resourceZone = overlapCollider.GetComponent<BaseResourceZone>();
            if (resourceZone == null)
            {
                continue;
            }
    
            if (resourceZone.Config == _waterResourceZoneConfig)
            {
                _overlapCollidersList.Remove(overlapCollider);
                _isOverlapWater = true;
            }
        }
    }

    private void CutOverlappedTiles()
    {
        // A blocked link cuts nothing, so tiles disappear only under a valid placement.
        if (IsOverlap)
        {
            return;
        }

        foreach (var overlappedTile in _overlappedTiles)
        {
            // Only renovated zones lose tiles; others keep them in _overlappedTiles.
            if (overlappedTile.Key.Config.IsRenovated)
            {
                overlappedTile.Key.RemoveTiles(overlappedTile.Value);
            }
        }
    }

    private void ClipCollider()
    {
        _linkLength = _computer.CalculateLength();
        Follower.TextAlongSpline.UpdateLength(_linkLength);

        // Clip range comes from the current length with a fixed offset; the view gets the same
        // range for its colors.
        var clipRange = SplineHelper.GetClipRangeByOffset(_linkLength, 1.95f);
        _colliderGenerator.SetClipRange(clipRange.x, clipRange.y);
        _colliderGenerator.RebuildImmediate();
        
        View.SetClipColorModifiers(clipRange);
    }
    
    public void TransferStuff()
    {
        // Visuals refresh even when a transfer is already running.
        UpdateLinkVisualStatus();

        if (IsTransferActive)
        {
            return;
        }

        // Reserves the in-storage slot before the follower starts; OnFollowerPathDone or
        // AbortTransfer withdraws it.
        InPin.ReserveInStorageSlot(LinkStuffType);
        IsTransferActive = true;

        Follower.StartFollower();
    }

    private void HandleOverlappedNodesSubscribes(bool needSubscribe)
    {
        // Always unsubscribes and clears first, so repeated checks never stack handlers on the
        // same node.
        foreach (var node in _overlappedNodes)
        {
            node.OnMouseUpEvt -= OnOverlappedNodeChangeStatus;
            node.OnNodeDestroyed -= OnOverlappedNodeChangeStatus;
        }

        _overlappedNodes.Clear();

        if (!needSubscribe)
        {
            return;
        }
        
        foreach (var overlapCollider in _overlapCollidersList)
        {
            var node = overlapCollider.gameObject.GetComponent<BaseNode>();
            if (node == null)
            {
                continue;
            }

            _overlappedNodes.Add(node);
            node.OnMouseUpEvt += OnOverlappedNodeChangeStatus;
            node.OnNodeDestroyed += OnOverlappedNodeChangeStatus;
        }
    }

    private void OnOverlappedNodeChangeStatus(BaseNode draggedNode)
    {
        // Passing true makes the check cut tiles once the moved or destroyed node no longer
        // overlaps.
        StartCoroutine(CheckOverlap(true));
    }

    private void OnFollowerPathDone()
    {
        // Stops the follower before the constructions are told the stuff arrived.
        Follower.AbortFollower();
        
        IsTransferActive = false;

        InPin.WithdrawReserveInStorageSlot(LinkStuffType);
        InPin.BaseNode.Construction.OnTransferReceiving(LinkStuffType);
        OutPin.BaseNode.Construction.OnTransferComplete(LinkStuffType);
    }
    
    /// <summary>
    /// Does nothing when idle. Only the out construction hears of the abort; the in side just loses
    /// its reservation.
    /// </summary>
    public void AbortTransfer()
    {
        if (!IsTransferActive)
        {
            return;
        }
        
        Follower.AbortFollower();
        
        IsTransferActive = false;

        InPin.WithdrawReserveInStorageSlot(LinkStuffType);
        OutPin.BaseNode.Construction.TransferAbort(LinkStuffType);
    }
    
    private void OnFollowerTriggerEnter(Collider2D col)
    {
        // Triggers are ignored while the follower is not moving.
        if (!Follower.Follow)
        {
            return;
        }
        
        OnFollowerTriggerEnterAnotherFollowerHandle(col);
        OnFollowerTriggerEnterWater(col);
    }

    /// <summary>
    /// When two followers meet, each compares its distance to the other's spline with the other's
    /// distance to this one. Example: this follower 0.4 from the other spline and the other 0.1
    /// from this one makes this follower run DelayedContinueFollower.
    /// </summary>
    private void OnFollowerTriggerEnterAnotherFollowerHandle(Collider2D col)
    {
        var follower = col.gameObject.GetComponent<SplineFollower>();
        if (follower == null)
        {
            return;
        }
        
        var distanceAnotherFollowerToLink =
            Vector2.Distance(follower.transform.position, _computer.Project(follower.transform.position).position);
        if (Vector2.Distance(Follower.Position, follower.spline.Project(Follower.Position).position) >
            distanceAnotherFollowerToLink)
        {
            StartCoroutine(Follower.DelayedContinueFollower());
        }
    }
    
    private void OnFollowerTriggerEnterWater(Collider2D col)
    {
        // Water slows followers only after the research, matching when water links become allowed.
        if (!IsWaterLink)
        {
            return;
        }

        var resourceZone = col.gameObject.GetComponent<BaseResourceZone>();
        
        if (resourceZone != null && resourceZone.Config == _waterResourceZoneConfig)
        {
            Follower.UpdateFollowerModifiers(FOLLOWER_WATER_BASE_SPEED);
        }
    }
    
    private void OnFollowerTriggerExit(Collider2D col)
    {
        // Any exit restores base speed, including exits from colliders that are not water.
        Follower.UpdateFollowerModifiers(FOLLOWER_BASE_SPEED);
    }

    public bool IsSameCollider(Collider2D collider)
    {
        return collider == _linkCollider;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Stops the running lerp so only one drives the size; enter maps progress 0 to 1 onto the
        // hover size.
        _hoverAnimationLerp?.Stop();
        
        _hoverAnimationLerp = new TokyoLerp(
            HOVER_LINK_TIME, 
            Tokyo.Math.EaseType.Linear, 
            UpdateType.Update,
            true,
            1f
            );
        _hoverAnimationLerp.OnLerpUpdate += lrp =>
        {
            OnHoverLinkChange(lrp.Progress);
        };
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _hoverAnimationLerp?.Stop();
        
        _hoverAnimationLerp = new TokyoLerp(
            HOVER_LINK_TIME, 
            Tokyo.Math.EaseType.Linear, 
            UpdateType.Update,
            true,
            1f
        );
        _hoverAnimationLerp.OnLerpUpdate += lrp =>
        {
            // Inverted progress shrinks the link from hover size back to normal.
            OnHoverLinkChange(1f - lrp.Progress);
        };
    }

    private void OnHoverLinkChange(float progress)
    {
        // Example: progress 0.5 gives width 0.125 and collider size 0.40.
        View.SetRendererSize(Mathf.Lerp(NORMAL_LINK_SIZE, HOVER_LINK_SIZE, progress));
        _colliderGenerator.size = Mathf.Lerp(NORMAL_LINK_COLLIDER_SIZE, HOVER_LINK_COLLIDER_SIZE, progress);
        _colliderGenerator.RebuildImmediate();
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        // Ignored while global changes are locked or for buttons other than left.
        if (GraphManager.IsGlobalChangesLock || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        
        _disconnectedFromPins.Clear();
        _disconnectedFromPins.Add(InPin.BaseNode.Construction.Config);
        _disconnectedFromPins.Add(OutPin.BaseNode.Construction.Config);
        
        // Stops any running transfer before the link loses a pin.
        AbortTransfer();
        
        // Detaches the pin nearest the mouse, leaving exactly one pin for AttemptToReconnectLink.
        _disconnectFromPin = DisconnectFromMouseNearestPin();
        
        // The dragged spline point is picked separately, as the point nearest the mouse.
        _dragPointIdx = GetNearestPointID();

        // If a lock starts mid-drag, OnGlobalChangesLockChange ends the drag at once.
        GraphManager.OnGlobalChangesLockChange += OnGlobalChangesLockChange;
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (GraphManager.IsGlobalChangesLock || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        var position = CurrentDragPosition;

        SetPointPosition(_dragPointIdx, position);
        
        View.SetDragSpriteActive(true, _dragPointIdx == 0);
        View.SetDragSpritePosition(position);
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        View.SetDragSpriteActive(false);
        
        // Unsubscribes before the lock check, so an ignored release still clears the handler.
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;

        if (GraphManager.IsGlobalChangesLock || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        
        AttemptToReconnectLink();
    }

    private void AttemptToReconnectLink()
    {
        // Uses the remaining pin as the spawn pin, then fully detaches it so CheckConnect runs
        // like a fresh drop; _dragPointIdx from pointer down still selects the required target
        // type.
        var checkPin = Pins[0];
        checkPin.DisconnectLink(this);
        Pins.Clear();

        CheckConnect(checkPin);
        
        // After a failed drop the link has no pins, so OutPin is null and this is skipped.
        OutPin?.BaseNode.Construction.OnLinksAvailabilityChange(LinkStuffType);
        
        _disconnectFromPin = null;
    }

    private void OnGlobalChangesLockChange(bool isLocked)
    {
        // Unsubscribes first so any lock change triggers one reconnect attempt only.
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;
        
        AttemptToReconnectLink();
    }

    public bool IsReadyToTransfer(StuffType stuffType)
    {
        if (InPin == null || OutPin == null)
        {
            return false;
        }
        
        // Needs matching stuff, no running transfer, free in-storage space, neither node being
        // dragged, no blocking overlap and the water cost covered.
        return LinkStuffType == stuffType && !IsTransferActive && 
               HasInNodeStorageSpace() && !IsAnyConnectedNodeDragged() && !IsOverlap && IsPaidEnough;
    }

    private bool HasInNodeStorageSpace()
    {
        return InPin.HasStorageSpace(LinkStuffType);
    }

    private bool IsAnyConnectedNodeDragged()
    {
        if (InPin.BaseNode.IsNodeDragged)
        {
            return true;
        }

        if (OutPin.BaseNode.IsNodeDragged)
        {
            return true;
        }

        return false;
    }
    
    public void OnIncomeStorageChange()
    {
        if (InPin != null)
        {
            View.SetCornerStatus(PinType.In, InPin.HasStorageSpace(LinkStuffType));
        }

        // The out pin is told of the storage change only when this link could transfer now.
        if (!IsReadyToTransfer(LinkStuffType))
        {
            return;
        }
        
        OutPin?.RemoteStorageChange(LinkStuffType);
    }

    public void OnOutcomeStorageChange()
    {
        View.SetCornerStatus(PinType.Out, OutPin.HasStorageSpace(LinkStuffType));
    }

    public LinkSaveSchema ToSaveSchema()
    {
        // A link missing either pin saves as null.
        if (InPin == null || OutPin == null)
        {
            return null;
        }

        return new LinkSaveSchema()
        {
            ID = ID,
            InNodeID = InPin.BaseNode.ID,
            OutNodeID = OutPin.BaseNode.ID,
            StuffTypeID = LinkStuffType.ID,
            FollowerProgress = IsTransferActive ? Follower.GetPercent() : 0,
            IsPaidOff = _isPaidOff
        };
    }
    
    public void ApplySave(LinkSaveSchema linkSaveSchema)
    {
        ID = linkSaveSchema.ID;
        gameObject.name = ID;
        // The stuff type must be set before FindTargetPin, which matches pins by it.
        LinkStuffType = DataManager.GetConfig<StuffType>(linkSaveSchema.StuffTypeID);
        _isPaidOff = linkSaveSchema.IsPaidOff;

        var inPin = FindTargetPin(linkSaveSchema.InNodeID, PinType.In);
        var outPin = FindTargetPin(linkSaveSchema.OutNodeID, PinType.Out);
        
        // A save whose nodes no longer offer suitable pins destroys the link.
        if (inPin == null || outPin == null)
        {
            Destroy(gameObject);
            return;
        }

        // The out pin acts as the spawn pin, so its stuff type wins unless it is Any.
        Connect(outPin, inPin);
        SetPointsPositionFromSave(outPin.transform.position, inPin.transform.position);

        // Zero means no transfer is restored, so a transfer saved at exactly 0 is not resumed.
        if (linkSaveSchema.FollowerProgress > 0f)
        {
            TransferStuff();
            Follower.SetPercent(linkSaveSchema.FollowerProgress);
        }
    }

    /// <summary>
    /// Prefers a pin of the exact stuff type, then an Any pin, else null. Example: in pins for A
    /// and Any with link type B return the Any pin.
    /// </summary>
    private BasePin FindTargetPin(string nodeID, PinType pinType)
    {
        var nodeEntity = DataManager.GraphData.GetNodeByEntityID(nodeID);
        
        var pins = nodeEntity.PinsList.FindAll(i => i.Config.PinType == pinType);
        
        var pin = pins.FirstOrDefault(i => i.Config.StuffType == LinkStuffType);
        if (pin == null)
        {
            pin = pins.FirstOrDefault(i => i.Config.StuffType == DataManager.StuffTypes.Any);
        }

        return pin;
    }
}

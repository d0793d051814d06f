/*
 * A draggable graph node. A left press records the grab offset and start position, raises the node
 * to the drag sorting layer and listens for a global lock. Each drag step snaps the cursor
 * position, moves the node, redraws pin links and rebuilds the list of blocking colliders.
 * Release, or a lock arriving mid-press, ends the drag: an overlapped node eases back to its
 * start, otherwise covered renovated tiles are cut and objectives are checked, and a press that
 * never moved opens the inspector instead. SetBaseConstruction must run before any input, because
 * the handlers read Construction.Config.
 */
using CALLENEX.Audio;
using CALLENEX.Graph;
using CALLENEX.Quests;
using System;
using System.Collections.Generic;
using System.Linq;
using Tokyo;
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseNode : BaseGraphEntity, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public Action<BaseNode> OnMouseDownEvt;
    public Action<BaseNode> OnMouseDragEvt;
    public Action<BaseNode> OnMouseUpEvt;
    public Action<BaseNode> OnNodeChangePos;
    public Action<BaseNode> OnBackToLastEmptyPositionComplete;
    public Action<BaseNode> OnNodeDestroyed;

    public NodeView View => _view;
    public NodeGenerator Generator => _generator;
    public BoxCollider2D NodeCollider => _collider;
    public Bounds NodeBounds { get; private set; }
    public Vector2 Center => transform.TransformPoint(_collider.offset);
    public Rect NodeRect => new Rect(NodeBounds.min, NodeBounds.size);
    public List<BasePin> PinsList => _pinsList;
    public BaseConstruction Construction { get; private set; }
    /// <summary>
    /// True while the generator is not in Work state, while global changes are locked, or while the
    /// snap-back animation runs; pins check this too before handling input.
    /// </summary>
    public bool IsMoveLocked => _generator.State != NodeGeneratorStateType.Work || GraphManager.IsGlobalChangesLock || _isBackToLastEmptyPositionActive;
    public bool IsWorkState => _generator.State == NodeGeneratorStateType.Work;
    public InfluenceDiameterController RadiusShape => _radiusShape;
    public bool IsNodeDragged { get; private set; }
    /// <summary>
    /// Reflects the filtered list from the last CheckOverlap, which only runs when the position
    /// actually changes.
    /// </summary>
    public bool IsOverlapped => _overlapCollidersList.Count > 0;

    [SerializeField] private NodeGenerator _generator;
    [SerializeField] private NodeView _view;
    [SerializeField] private BoxCollider2D _collider;
    [SerializeField] private List<BasePin> _pinsList;

    [Header("Radius")]
    [SerializeField] private InfluenceDiameterController _radiusShape;

    [Header("Overlap")]
    [SerializeField] private ContactFilter2D _overlapFilter;


    /// <summary>
    /// Reused buffer: Physics2D.OverlapCollider fills it, then CheckOverlap strips tiles,
    /// objectives, own colliders and own links so only blocking colliders remain.
    /// </summary>
    private readonly List<Collider2D> _overlapCollidersList = new List<Collider2D>();

    /// <summary>
    /// Cursor-to-node offset captured on press, so the node keeps its grab point instead of jumping
    /// its origin under the cursor.
    /// </summary>
    private Vector3 _mouseOffset;

    private bool _isBackToLastEmptyPositionActive;

    private TokyoLerp _backToLastEmptyPositionLerp;

    /// <summary>
    /// Removable resource-zone tiles under the node, refilled by reference in CheckOverlap and
    /// removed in CutOverlappedTiles.
    /// </summary>
    private Dictionary<BaseResourceZone, List<Vector3Int>> _overlappedTiles = new Dictionary<BaseResourceZone, List<Vector3Int>>();
    private List<Collider2D> _overlappedObjectives = new List<Collider2D>();

    /// <summary>
    /// Position at the press, used as the snap-back target.
    /// </summary>
    private Vector2 _startDragPosition;


    public void SetBaseConstruction(BaseConstruction baseConstruction)
    {
        Construction = baseConstruction;
        // Cached bounds back NodeRect and are refreshed after every move.
        NodeBounds = NodeCollider.bounds;
    }

    public void AddPin(BasePin pin, PinConfig pinConfig)
    {
        pin.Init(this, pinConfig);
        _pinsList.Add(pin);
    }

    public override void Dispose()
    {
        _backToLastEmptyPositionLerp?.Stop();
    }

    /// <summary>
    /// Pins are demolished first, taking their links with them, and OnNodeDestroyed fires before
    /// Destroy so listeners still get a live node.
    /// </summary>
    public void Demolish()
    {
        foreach (var pin in _pinsList)
            pin.Demolish();

        _pinsList.Clear();

        OnNodeDestroyed?.Invoke(this);

        Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        // Drops a lock subscription left over from a press that never ended.
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;
        base.OnDestroy();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Gameplay nodes and non-left buttons never start a drag.
        if (IsMoveLocked || Construction.Config.IsGameplayNode || eventData.button != PointerEventData.InputButton.Left)
            return;

        // Reset so that a press ending without movement counts as a click.
        IsNodeDragged = false;

        var offset = transform.position - InputManager.MouseWorldPosition;

        SetDragMouseOffset(offset);
        SetSortingLayer(true);
        View.SetShadow(true);

        _startDragPosition = transform.position;

        ServiceLocator.Current.Get<AudioManager>().Play(SFXType.NodeMouseDown);

        // Held only for this press; it is removed on left release or on the first lock
        // notification.
        GraphManager.OnGlobalChangesLockChange += OnGlobalChangesLockChange;
        OnMouseDownEvt?.Invoke(this);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (IsMoveLocked || Construction.Config.IsGameplayNode || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // UpdateNodePosition returns false when the snapped position equals the current one, so
        // IsNodeDragged becomes true only after a whole grid step; OnMouseDragEvt fires either
        // way.
        var position = GraphManager.SnapPosition(InputManager.MouseWorldPosition + _mouseOffset);
        if (UpdateNodePosition(position))
        {
            IsNodeDragged = true;
            View.SetWorkOverlapState(IsOverlapped);
        }

        OnMouseDragEvt?.Invoke(this);
    }

    public void SetDragMouseOffset(Vector3 offset)
    {
        _mouseOffset = offset;
    }

    /// <summary>
    /// Moves by the stored offset without touching IsNodeDragged or the overlap view.
    /// </summary>
    public bool UpdateNodePositionByMouse()
    {
        var position = GraphManager.SnapPosition(InputManager.MouseWorldPosition + _mouseOffset);
        return UpdateNodePosition(position);
    }

    /// <summary>
    /// Returns false and changes nothing when the position is unchanged. Bounds are updated after
    /// OnNodeChangePos, so its listeners still read the old NodeBounds.
    /// </summary>
    private bool UpdateNodePosition(Vector2 pos)
    {
        if (!Mathf.Approximately(pos.x, transform.position.x) ||
            !Mathf.Approximately(pos.y, transform.position.y))
        {
            transform.position = pos;

            UpdateLinksSpline();
            CheckOverlap();

            OnNodeChangePos?.Invoke(this);

            NodeBounds = NodeCollider.bounds;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Locks global changes and eases over 0.35 s with OutCubic from the current position to
    /// _startDragPosition, updating the overlap view each step; the active flag keeps IsMoveLocked
    /// true until the end.
    /// </summary>
    private void BackToLastEmptyPosition()
    {
        _isBackToLastEmptyPositionActive = true;

        GraphManager.LockChanges(true);

        var startMovePosition = (Vector2)transform.position;

        // Any earlier lerp is stopped so two animations don't drive the position at once.
        _backToLastEmptyPositionLerp?.Stop();
        _backToLastEmptyPositionLerp = new TokyoLerp(.35f, Tokyo.Math.EaseType.OutCubic);
        _backToLastEmptyPositionLerp.OnLerpUpdate += (lrp) =>
        {
            UpdateNodePosition(Vector2.Lerp(startMovePosition, _startDragPosition, lrp.Progress));
            View.SetWorkOverlapState(IsOverlapped);
        };
        _backToLastEmptyPositionLerp.OnLerpEnd += (_) =>
        {
            // The global lock stays on while any UI window is open.
            if (!ServiceLocator.Current.Get<UIManager>().HasOpenedWindow)
                GraphManager.LockChanges(false);

            OnBackToLastEmptyPositionComplete?.Invoke(this);
            SetSortingLayer(false);

            _isBackToLastEmptyPositionActive = false;
        };
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Unsubscribed on every left release, even when locked, so a stale handler can't end a
        // later press.
        if (eventData.button == PointerEventData.InputButton.Left)
            GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;

        // When locked, the drag end is skipped here; a lock that arrived mid-press has already
        // ended it.
        if (IsMoveLocked || eventData.button != PointerEventData.InputButton.Left)
            return;

        OnNodeDragEnd();
    }

    private void OnNodeDragEnd()
    {
        _mouseOffset = Vector3.zero;
        View.SetShadow(false);

        // Runs before the overlap branch but returns early when overlapped, so tiles are cut only
        // at a free spot.
        CutOverlappedTiles();

        UpdateLinksSpline();

        if (IsOverlapped)
        {
            BackToLastEmptyPosition();
            View.SetWorkOverlapState(false);
        }
        else
        {
            CheckObjectiveFullOverlap();
            SetSortingLayer(false);
        }

        // An unmoved press opens the inspector; a real drag plays the release sound.
        if (!IsNodeDragged)
            ServiceLocator.Current.Get<UIManager>().OpenWindow(WindowType.Inspector, new UIInspectorWindowParams(Construction) { isGlobalLock = false });
        else
            ServiceLocator.Current.Get<AudioManager>().Play(SFXType.NodeMouseUp);

        IsNodeDragged = false;

        OnMouseUpEvt?.Invoke(this);
    }

    /// <summary>
    /// Unsubscribes on the first notification; an unlock only detaches the handler.
    /// </summary>
    private void OnGlobalChangesLockChange(bool isLocked)
    {
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;

        // A press that a lock cuts short before the node has moved ends as a drag, not as a click.
        if (isLocked)
        {
            IsNodeDragged = true;
            OnNodeDragEnd();
        }
    }

    private void UpdateLinksSpline()
    {
        foreach (var pin in _pinsList)
            pin.UpdateLinksSpline();
    }

    /// <summary>
    /// Moves every child sprite, text and canvas, inactive ones included, to "DragNode" or "Node";
    /// sprites on "WorkspaceObjects" keep their layer, and links switch through their own view.
    /// </summary>
    private void SetSortingLayer(bool isDrag)
    {
        var spriteRenderersList = transform.GetComponentsInChildren<SpriteRenderer>(true);
        var TMPList = transform.GetComponentsInChildren<TMPro.TextMeshPro>(true);
        var canvasList = transform.GetComponentsInChildren<Canvas>(true);
        var nodeLinks = PinsList.SelectMany(pin => pin.Links);

        var id = isDrag ? SortingLayer.NameToID("DragNode") : SortingLayer.NameToID("Node");

        foreach (var spriteRenderer in spriteRenderersList)
        {
            if (spriteRenderer.sortingLayerName != "WorkspaceObjects")
                spriteRenderer.sortingLayerID = id;
        }

        foreach (var tmp in TMPList)
            tmp.sortingLayerID = id;

        foreach (var canvas in canvasList)
            canvas.sortingLayerID = id;

        foreach (var link in nodeLinks)
            link.View.SetSortingLayer(isDrag);
    }

    private void CheckOverlap()
    {
        // Syncs transforms so the query sees the position just set.
        Physics2D.SyncTransforms();
        _overlapCollidersList.Clear();

        var ownColliders = gameObject.GetComponentsInChildren<Collider2D>();

        Physics2D.OverlapCollider(NodeCollider, _overlapFilter, _overlapCollidersList);

        // Ignore overlapped Tiles
        ServiceLocator.Current.Get<ResourceZoneManager>().GetOverlappedRemovableTilesByNode(NodeCollider, _overlapCollidersList, ref _overlappedTiles);

        // Colliders of zones with removable tiles under the node are dropped, so covering
        // removable tiles is not an overlap.
        foreach (var item in _overlappedTiles)
        {
            if (_overlapCollidersList.Contains(item.Key.Collider))
                _overlapCollidersList.Remove(item.Key.Collider);
        }
        // End

        _overlappedObjectives = _overlapCollidersList.FindAll(i => i.gameObject.layer == LayerMask.NameToLayer("Objective"));

        // Objectives are kept aside first, then removed with own and own-link colliders; a node
        // lying only over an objective is therefore not overlapped.
        _overlapCollidersList.RemoveAll(i => ownColliders.Contains(i) || IsOwnLink(i) || _overlappedObjectives.Contains(i));
    }

    private bool IsOwnLink(Collider2D collider)
    {
        foreach (var pin in _pinsList)
        {
            foreach (var link in pin.Links)
            {
                if (link.IsSameCollider(collider))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Skips destroyed colliders and anything not on the Objective layer or lacking NodeObjective,
    /// and sends a MoveConstruction quest event for each objective whose CheckFullOverlap accepts
    /// this node.
    /// </summary>
    private void CheckObjectiveFullOverlap()
    {
        foreach (var overlappedObjective in _overlappedObjectives)
        {
            if (!overlappedObjective)
                continue;

            if (overlappedObjective.gameObject.layer != LayerMask.NameToLayer("Objective"))
                continue;

            NodeObjective nodeObjective = overlappedObjective.GetComponent<NodeObjective>();

            if (nodeObjective == null)
                continue;

            if (nodeObjective.CheckFullOverlap(this))
                ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.MoveConstruction, Construction.Config, Construction.Location);
        }
    }

    public void CutOverlappedTiles()
    {
        if (IsOverlapped)
            return;

        foreach (var item in _overlappedTiles)
        {
            // Only zones whose config is renovated lose their tiles.
            if(item.Key.Config.IsRenovated)
                item.Key.RemoveTiles(item.Value);
        }
    }

    public void OnNodeConnected(StuffType stuffType)
    {
        Construction.OnNodeConnected(stuffType);
    }

    public NodeSaveSchema ToSaveSchema() => new NodeSaveSchema
    {
        ID = ID,
        ConfigID = Construction.Config.ID,
        Position = new Vector2SaveSchema(transform.position.x, transform.position.y),
        BuildProgress = Generator.BuildLerp?.Progress ?? 0,
        Construction = Construction.ToSaveSchema(),
    };

    public void ApplySave(NodeSaveSchema nodeSaveSchema, LevelSaveSchema levelSaveSchema)
    {
        // The generator is restored before the construction.
        Generator.ApplySave(nodeSaveSchema);
        Construction.ApplySave(nodeSaveSchema, levelSaveSchema);
    }

    public void ApplyStorageMirrors(NodeSaveSchema nodeSaveSchema)
    {
        Construction.ApplyRedirect(nodeSaveSchema);
    }
}

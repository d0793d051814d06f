/*
 * A connection point on a node. Init mirrors the title for Out pins, sizes it to the node,
 * localizes it and, for locked pins, waits for the unlocking quest. A left press spawns a link
 * pinned here, dragging moves its loose end, and release or any global lock change passes it to
 * CheckConnect. Links sit in a reactive collection whose additions notify the construction.
 * Storage checks set the pin's color and font: storage constructions ask global graph data, others
 * compare per-pin counts plus a local reservation counter.
 */
using I2.Loc;
using CALLENEX.Audio;
using System.Collections;
using System.Linq;
using DG.Tweening;
using TMPro;
using Tokyo;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CALLENEX.Data;

public class BasePin : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public PinConfig Config { get; private set; }
    public BaseNode BaseNode { get; private set; }
    /// <summary>
    /// Reactive so additions can be observed by DelayedLinksSubscribe.
    /// </summary>
    public ReactiveCollection<BaseLink> Links { get; private set; } = new ReactiveCollection<BaseLink>();

    private BaseLink _spawnedBaseLink;

    [SerializeField] private MouseOverPinData _mouseOverPinData;

    [Header("PinTitle")]
    [SerializeField] private SpriteRenderer _pinModel;
    [SerializeField] private RectTransform _pinTitleTransform;
    [SerializeField] private TextMeshPro _pinTitleTMP;
    [SerializeField] private Localize _pinTitleLocalized;

    [Space]
    [SerializeField] private TMP_FontAsset _positiveFont;
    [SerializeField] private TMP_FontAsset _negativeFont;

    /// <summary>
    /// Incoming slots reserved but not yet filled; used only for non-storage constructions and
    /// added to the income count in HasStorageSpace.
    /// </summary>
    private int _reservedInStorageSlot;
    float _defaultPinModelSize;


    public void Init(BaseNode baseNode, PinConfig pinConfig)
    {
        BaseNode = baseNode;
        Config = pinConfig;

        // Out pins put the title on the other side: the pivot moves to the right edge, x is
        // negated and the text is right-aligned.
        if (pinConfig.PinType == PinType.Out)
        {
            _pinTitleTransform.pivot = new Vector2(1f, 0.5f);
            _pinTitleTransform.localPosition = new Vector2(-_pinTitleTransform.anchoredPosition.x, _pinTitleTransform.anchoredPosition.y);
            _pinTitleTMP.alignment = TextAlignmentOptions.Right;
        }

        var sizeDelta = _pinTitleTMP.rectTransform.sizeDelta;
        // Title width is the node width minus one unit.
        sizeDelta.x = baseNode.Construction.Config.NodeSize.x - 1;
        _pinTitleTMP.rectTransform.sizeDelta = sizeDelta;

        _pinTitleLocalized.Term = pinConfig.StuffType.LocTerm();
        _pinTitleTransform.gameObject.SetActive(true);
        // Kept so hover exit can restore the original scale.
        _defaultPinModelSize = _pinModel.transform.localScale.x;

        // Subscribes at end of frame, so links added before then don't notify the construction.
        StartCoroutine(DelayedLinksSubscribe());

        // The handler unsubscribes itself and asks the generator to show the pin.
        if (!Config.IsUnlocked)
        {
            Config.UnlockByQuest.OnQuestComplete += UnlockByQuest;
        }
    }

    private void OnDestroy()
    {
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;

        if (Config.UnlockByQuest == null)
            return;

        Config.UnlockByQuest.OnQuestComplete -= UnlockByQuest;
    }

    private void UnlockByQuest(CALLENEX.Quests.QuestDataSO quest)
    {
        Config.UnlockByQuest.OnQuestComplete -= UnlockByQuest;
        BaseNode.Generator.ShowPin(this);
    }

    private IEnumerator DelayedLinksSubscribe()
    {
        yield return new WaitForEndOfFrame();
        Links.ObserveAdd().Subscribe(link =>
        {
            BaseNode.OnNodeConnected(link.Value.LinkStuffType);
        }).AddTo(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (BaseNode.IsMoveLocked || eventData.button != PointerEventData.InputButton.Left)
            return;

        // The link comes from the GraphManager singleton; the lock subscription lets a lock during
        // the drag finish linking.
        _spawnedBaseLink = MBSingleton<GraphManager>.Instance().SpawnLink();
        _spawnedBaseLink.Activate();
        _spawnedBaseLink.SetPinnedPointByPin(this);

        GraphManager.OnGlobalChangesLockChange += OnGlobalChangesLockChange;
        ServiceLocator.Current.Get<AudioManager>().Play(SFXType.NodeLinkSpawn);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (BaseNode.IsMoveLocked || eventData.button != PointerEventData.InputButton.Left)
            return;

        if (_spawnedBaseLink != null)
            _spawnedBaseLink.UpdateDragPointByPin();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (BaseNode.IsMoveLocked || eventData.button != PointerEventData.InputButton.Left)
            return;

        OnLinkingEnd();
    }

    /// <summary>
    /// Either lock state ends the linking.
    /// </summary>
    private void OnGlobalChangesLockChange(bool isLocked)
    {
        OnLinkingEnd();
    }

    /// <summary>
    /// Unsubscribes first; clearing the reference makes a later release or lock a no-op.
    /// </summary>
    private void OnLinkingEnd()
    {
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;

        if (_spawnedBaseLink == null)
            return;

        _spawnedBaseLink.CheckConnect(this);
        _spawnedBaseLink = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hovered pin is recorded even when locked; only the scale tween is skipped.
        // SetUpdate(true) makes the tween ignore Time.timeScale.
        _mouseOverPinData.SetHoveredPin(this);

        if (BaseNode.IsMoveLocked)
            return;

        _pinModel.transform.DOScale(1f, 0.2f).SetUpdate(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _mouseOverPinData.SetHoveredPin(null);

        if (BaseNode.IsMoveLocked)
            return;

        _pinModel.transform.DOScale(_defaultPinModelSize, 0.2f).SetUpdate(true);
    }

    public void SetLinkToPin(BaseLink link)
    {
        // The add triggers OnNodeConnected once subscribed, and resource-zone constructions
        // recompute zones in radius.
        Links.Add(link);
        (BaseNode.Construction as BaseResourceZonesConstruction)?.UpdateResourceZoneInRadius();
    }

    public void DisconnectLink(BaseLink link)
    {
        Links.Remove(link);

        ServiceLocator.Current.Get<AudioManager>().Play(SFXType.NodeLinkDestroy);
    }

    public void Demolish()
    {
        // Iterates a copy, so the collection can change while links are demolished.
        foreach (var link in Links.ToList())
            link.Demolish();

        Destroy(gameObject);
    }

    public void UpdateLinksSpline()
    {
        foreach (var link in Links)
        {
            // Out pins drive point 0 of each link and In pins point 1.
            var index = Config.PinType == PinType.Out ? 0 : 1;

            link.UpdatePointByNodeDrag(index, transform.position);
        }
    }

    /// <summary>
    /// Any always fits and storages use global space; otherwise In compares income plus
    /// reservations, e.g. limit 5, income 3, reserved 2 gives 5 &lt; 5, no space, while Out
    /// compares the outcome count alone.
    /// </summary>
    public bool HasStorageSpace(StuffType stuffType)
    {
        if (stuffType == DataManager.StuffTypes.Any)
            return true;

        if (DataManager.Constructions.Storages.Contains(BaseNode.Construction.Config))
            return DataManager.GraphData.HasGlobalStuffStorageSpace(BaseNode.Construction.Location, stuffType);

        switch (Config.PinType)
        {
            case PinType.In:
                return BaseNode.Construction.IncomeStorage[Config.StuffType] + _reservedInStorageSlot < Config.StorageLimit;
            case PinType.Out:
                return BaseNode.Construction.OutcomeStorage[Config.StuffType] < Config.StorageLimit;
            default:
                return false;
        }
    }

    public void ReserveInStorageSlot(StuffType stuffType)
    {
        // Non-storage constructions count reservations locally, whatever stuffType is passed.
        if (!DataManager.Constructions.Storages.Contains(BaseNode.Construction.Config))
        {
            _reservedInStorageSlot++;
            return;
        }

        DataManager.GraphData.ReservedGlobalStuffStorageSlot(BaseNode.Construction.Location, stuffType);
    }

    public void WithdrawReserveInStorageSlot(StuffType stuffType)
    {
        if (!DataManager.Constructions.Storages.Contains(BaseNode.Construction.Config))
        {
            _reservedInStorageSlot--;
            return;
        }

        DataManager.GraphData.WithdrawReserveGlobalStuffStorageSlot(BaseNode.Construction.Location, stuffType);
    }

    public void OnIncomeStorageChange()
    {
        SetPinStatus(HasStorageSpace(Config.StuffType));

        foreach (var link in Links)
            link.OnIncomeStorageChange();
    }

    public void OnOutcomeStorageChange()
    {
        SetPinStatus(HasStorageSpace(Config.StuffType));

        foreach (var link in Links)
            link.OnOutcomeStorageChange();
    }

    public void RemoteStorageChange(StuffType stuff)
    {
        BaseNode.Construction.OnRemoteStorageChange(stuff);
    }

    private void SetPinStatus(bool hasStorageSpace)
    {
        // Positive color and font when there is space, negative otherwise.
        var color = hasStorageSpace ? ColorHelper.PositiveNodeColor : ColorHelper.NegativeNodeColor;

        _pinTitleTMP.font = hasStorageSpace ? _positiveFont : _negativeFont;
        _pinTitleTMP.color = color;
        _pinModel.color = color;
    }
}

/*
 * Drives the visuals of one node on the graph. SetGeneratorState turns on one of four child
 * groups. In the cursor state it also lays out every sprite and text rect from the node size and
 * applies the config's colors and title term. In the work state it only recolors the body and
 * header. Init subscribes to the construction's status and progress events, and OnDisable removes
 * them. Status changes slide icons between hidden and shown Y positions. Progress changes stretch
 * the progress bar. Those positions and the bar's full width are computed only during cursor-state
 * layout, so they stay zero until a cursor-state call has run.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Tokyo;
using Tokyo.Math;
using TMPro;
using UnityEngine;

public class NodeView : MonoBehaviour
{
	/// <summary>
	/// Supplies the Construction whose events this view listens to, and the config used to filter
	/// status icons.
	/// </summary>
	[SerializeField] private BaseNode _baseNode;

	[Header("States")]
	[SerializeField] private GameObject _cursorStateParent;
	[SerializeField] private GameObject _underConstructionStateParent;
	[SerializeField] private GameObject _workStateParent;
	[SerializeField] private GameObject _lockedStateParent;
	
	[Header("Cursor State")] 
	[SerializeField] private SpriteRenderer _cursorBodyRenderer;
	[SerializeField] private Color _cursorBodyColor;
	[SerializeField] private Color _cursorBodyOverlapColor;
	[SerializeField] private Transform _cursorOutOfMaintenanceRadius;
	[SerializeField] private RectTransform _copyTipText;

	[Header("UnderConstruction State")] 
	[SerializeField] private RectTransform _underConstructionProgressRTText;
	[SerializeField] private TextMeshPro _underConstructionProgressText;

	[Header("Work State")]
	[SerializeField] private SpriteRenderer _workOverlapObject;
	[SerializeField] private SpriteRenderer _workFooterMaskTransform;
	[SerializeField] private SpriteRenderer _workProgressBarRenderer;
	[SerializeField] private GameObject _workShadowObject;
	[SerializeField] private Transform _workProgressBarTransform;

	[Header("Locked State")]
	[SerializeField] private Transform _lockedIconTransform;
	
	[Header("Groups")]
	[SerializeField] private List<SpriteRenderer> _bodyRenderers = new List<SpriteRenderer>();
	[SerializeField] private List<SpriteRenderer> _shadowRenderers = new List<SpriteRenderer>();
	[SerializeField] private List<SpriteRenderer> _headerRenderers = new List<SpriteRenderer>();
	[SerializeField] private List<SpriteRenderer> _footerRenderers = new List<SpriteRenderer>();
	[SerializeField] private List<RectTransform> _titleRectTransforms = new List<RectTransform>();
	[SerializeField] private List<Localize> _titleLocalize = new List<Localize>();
	
	[Header("Production Status")] 
	[SerializeField] private SpriteRenderer _noResourcesProductionStatus;
	[SerializeField] private SpriteRenderer _noMaintenanceProductionStatus;
	[SerializeField] private SpriteRenderer _pauseProductionStatus;

	/// <summary>
	/// Last status acted on. Each new status is compared with it to choose which icons slide out
	/// and which slide in.
	/// </summary>
	private ProductionStatusType _prevProductionStatus;
	/// <summary>
	/// Progress bar width at progress 1. It is set to the header width during layout.
	/// </summary>
	private float _progressBarMaxValue;
	/// <summary>
	/// Local Y values that place a status icon below the footer (hidden) or inside it (shown). Both
	/// are derived from the footer height.
	/// </summary>
	private float _productionStatusHideValue;
	private float _productionStatusShowValue;

	/// <summary>
	/// Holds built status lerps until PlayNextProductionStatusAnimationSequence dequeues and
	/// resumes them.
	/// </summary>
	private readonly Queue<TokyoLerp> _productionStatusAnimationQueue = new Queue<TokyoLerp>();
	
	/// <summary>
	/// Layout distances in local units that SetObjectsSize uses to fit each part inside the node
	/// size.
	/// </summary>
	private const float PRODUCTION_STATUS_OFFSET = 0.44f;
	private const float BODY_X_OFFSET = 0.04f;
	private const float BODY_Y_OFFSET = 0.09f;
	private const float HEADER_X_OFFSET = 0.1f;
	private const float HEADER_Y_OFFSET = -0.03f;
	private const float HEADER_HEIGHT = 0.6765f;
	private const float FOOTER_X_OFFSET = 0.1f;
	private const float FOOTER_Y_OFFSET = -0.82f;
	private const float FOOTER_HEIGHT_OFFSET = 0.27f;
	private const float TITLE_X_OFFSET = 0.2f;
	private const float TITLE_Y_OFFSET = -0.03f;
	private const float TITLE_HEIGHT = 0.6765f;
	private const float PROGRESSBAR_X_OFFSET = 0.1f;
	private const float PROGRESSBAR_Y_OFFSET = -0.76f;
	private const float TIP_VERTICAL_OFFSET = 0.25f;


	/// <summary>
	/// Subscriptions are removed only in OnDisable, so a re-enabled view needs Init again to react
	/// to status and progress.
	/// </summary>
	public void Init()
	{
		_baseNode.Construction.OnProductionStatusChange += OnConstructionProductionStatusChange;
		_baseNode.Construction.OnProductionProgressChange += OnConstructionProductionProgressChange;
	}

	private void OnDisable()
	{
		_baseNode.Construction.OnProductionStatusChange -= OnConstructionProductionStatusChange;
		_baseNode.Construction.OnProductionProgressChange -= OnConstructionProductionProgressChange;
		
		// Stops every lerp still waiting in the queue so none resumes after the view is disabled.
		foreach (var animation in _productionStatusAnimationQueue)
		{
			animation.Stop();
		}
	}

	/// <summary>
	/// At most one group stays active. A state other than these four turns all of them off.
	/// </summary>
	private void SetVisualParentObject(NodeGeneratorStateType stateType)
	{
		_cursorStateParent.SetActive(stateType == NodeGeneratorStateType.Cursor);
		_underConstructionStateParent.SetActive(stateType == NodeGeneratorStateType.UnderConstruction);
		_workStateParent.SetActive(stateType == NodeGeneratorStateType.Work);
		_lockedStateParent.SetActive(stateType == NodeGeneratorStateType.Locked);
	}

	public void SetGeneratorState(NodeGeneratorStateType stateType, ConstructionData config)
	{
		SetVisualParentObject(stateType);

		// Only the cursor state recomputes sizes and the title. Other states reuse the layout from
		// the last cursor call.
		if (stateType == NodeGeneratorStateType.Cursor)
		{
			SetObjectsSize(config.NodeSize);
			SetTexts(config);
			SetColors(config);
		}

		// Passing false overwrites alpha with the config color's alpha, whereas the cursor path
		// keeps each renderer's own alpha.
		if (stateType == NodeGeneratorStateType.Work)
		{
			SetColors(_bodyRenderers, config.BodyColor, false);
			SetColors(_headerRenderers, config.HeaderColor, false);
		}
	}

	/// <summary>
	/// For nodeSize (4, 2): body is (3.92, 1.91), header is (3.72, 0.6765), footer is (3.72, 0.91)
	/// and title is (3.52, 0.6765). Status icons then show at Y -0.47 and hide at Y -1.91.
	/// </summary>
	private void SetObjectsSize(Vector2 nodeSize)
	{
		foreach (var i in _shadowRenderers)
			i.size = nodeSize;

		// The body is inset by BODY_X_OFFSET on both sides and shortened by BODY_Y_OFFSET. Each
		// body sprite is placed at x = BODY_X_OFFSET, y = 0.
		var bodySize = new Vector2(nodeSize.x - BODY_X_OFFSET*2f, nodeSize.y - BODY_Y_OFFSET);
		foreach (var i in _bodyRenderers)
		{
			SetObjectPosition(i.transform, BODY_X_OFFSET);
			i.size = bodySize;
		}
		
		SetObjectPosition(_cursorOutOfMaintenanceRadius, nodeSize.x/2f, -bodySize.y/2f);
		// Scales by the smaller component of the normalized size. For (4, 2) that is about 0.447 *
		// 0.75 ≈ 0.335.
		_cursorOutOfMaintenanceRadius.localScale = Vector3.one * (Mathf.Min(nodeSize.normalized.x, nodeSize.normalized.y) * 0.75f);
			
		SetObjectPosition(_workOverlapObject.transform, BODY_X_OFFSET);
		_workOverlapObject.size = bodySize;

		// The tip is 2 units wider than the body and sits TIP_VERTICAL_OFFSET below the body's
		// bottom edge.
		var tipSize = bodySize;
		tipSize.x += 2f;
		_copyTipText.sizeDelta = tipSize;
		SetObjectPosition(_copyTipText, -0.96f, -bodySize.y - TIP_VERTICAL_OFFSET);
		
		var headerSize = new Vector2(bodySize.x - TITLE_X_OFFSET, HEADER_HEIGHT);
		foreach (var i in _headerRenderers)
		{
			SetObjectPosition(i.transform, HEADER_X_OFFSET, HEADER_Y_OFFSET);
			i.size = headerSize;
		}

		var footerSize = new Vector2(bodySize.x - TITLE_X_OFFSET, nodeSize.y + FOOTER_Y_OFFSET - FOOTER_HEIGHT_OFFSET);
		foreach (var i in _footerRenderers)
		{
			SetObjectPosition(i.transform, FOOTER_X_OFFSET, FOOTER_Y_OFFSET);
			i.size = footerSize;
		}

		_workFooterMaskTransform.size = footerSize;

		var titleSize = new Vector2((bodySize.x - TITLE_X_OFFSET*2f), TITLE_HEIGHT);
		foreach (var i in _titleRectTransforms)
		{
			SetObjectPosition(i, TITLE_X_OFFSET, TITLE_Y_OFFSET);
			i.sizeDelta = titleSize;
		}

		// Under Construction
		SetObjectPosition(_underConstructionProgressRTText, FOOTER_X_OFFSET, FOOTER_Y_OFFSET);
		_underConstructionProgressRTText.sizeDelta = footerSize;

		// Locked Icon
		SetObjectPosition(_lockedIconTransform, _underConstructionProgressRTText.sizeDelta.x/2f, -_underConstructionProgressRTText.sizeDelta.y/2f);
		_lockedIconTransform.localScale = Vector3.one * (Mathf.Min(nodeSize.normalized.x, nodeSize.normalized.y) * 0.75f);
		
		// Work State
		SetObjectPosition(_workProgressBarTransform, PROGRESSBAR_X_OFFSET, PROGRESSBAR_Y_OFFSET);
		// A full bar matches the header width.
		_progressBarMaxValue = headerSize.x;

		_productionStatusShowValue = -footerSize.y + PRODUCTION_STATUS_OFFSET;
		_productionStatusHideValue = -footerSize.y - 1f;
		// Icons start hidden. The no-resources icon sits at the left, and the other two share the
		// right end of the footer.
		SetObjectPosition(_noResourcesProductionStatus.transform, PRODUCTION_STATUS_OFFSET, _productionStatusHideValue);
		SetObjectPosition(_noMaintenanceProductionStatus.transform, footerSize.x - PRODUCTION_STATUS_OFFSET, _productionStatusHideValue);
		SetObjectPosition(_pauseProductionStatus.transform, footerSize.x - PRODUCTION_STATUS_OFFSET, _productionStatusHideValue);
	}

	/// <summary>
	/// Replaces x and y while keeping the existing z.
	/// </summary>
	private void SetObjectPosition(Transform objTransform, float x = 0, float y = 0)
	{
		var pos = objTransform.localPosition;
		pos.x = x;
		pos.y = y;
		objTransform.localPosition = pos;
	}
	
	private void SetObjectPosition(RectTransform objTransform, float x = 0, float y = 0)
	{
		var pos = objTransform.localPosition;
		pos.x = x;
		pos.y = y;
		objTransform.localPosition = pos;
	}

	private void SetTexts(ConstructionData config)
	{
		foreach (var i in _titleLocalize)
		{
			// Each title component receives the config's term, and LocTerm is evaluated once per
			// component.
			i.Term = config.LocTerm();
		}
	}

	private void SetColors(ConstructionData config)
	{
		SetColors(_bodyRenderers, config.BodyColor, true);
		SetColors(_headerRenderers, config.HeaderColor, true);

		// All three status icons take the body color at a fixed alpha of 0.25.
		var c = config.BodyColor;
		c.a = 0.25f;
		_noMaintenanceProductionStatus.color = c;
		_noResourcesProductionStatus.color = c;
		_pauseProductionStatus.color = c;
	}

	/// <summary>
	/// When isSaveAlpha is true, only RGB changes and each renderer keeps its current alpha.
	/// </summary>
	private void SetColors(List<SpriteRenderer> renderers, Color color, bool isSaveAlpha)
	{
		foreach (var i in renderers)
		{
			var c = color;
			if(isSaveAlpha)
				c.a = i.color.a;

			i.color = c;
		}
	}

	public void SetCursorOverlapState(bool isOverlap)
	{
		_cursorBodyRenderer.color = !isOverlap ? _cursorBodyColor : _cursorBodyOverlapColor;
	}

	public void UpdateUnderConstructionProgressText(int progressPercent)
	{
		// Adds a space before the percent sign only when the localization manager asks for it, for
		// example "42 %" instead of "42%".
		var str = LocalizationManager.IsNeedAddSpaceToSuffix ? $"{progressPercent} %" : $"{progressPercent}%" ;
		_underConstructionProgressText.text = str;
	}

	public void SetWorkOverlapState(bool isOverlap)
	{
		_workOverlapObject.gameObject.SetActive(isOverlap);
	}

	public void SetShadow(bool isActive)
	{
		_workShadowObject.SetActive(isActive);
	}

	#region ProductionStatus

	private void OnConstructionProductionStatusChange(ProductionStatusType productionStatus)
	{
		// A repeated status changes nothing, so its icon is not animated again.
		if (_prevProductionStatus == productionStatus) return;
		// Storage and gameplay nodes never show status icons. The stored status is left unchanged
		// in that case.
		if (DataManager.Constructions.Storages.Contains(_baseNode.Construction.Config) || _baseNode.Construction.Config.IsGameplayNode) return;

		// Three cases are handled. Going to None hides the old icon. Going from NoResources to
		// Paused queues a hide for NoResources and then a show for Paused. Going from None shows
		// the new icon.
		if (_prevProductionStatus != ProductionStatusType.None && productionStatus == ProductionStatusType.None)
		{
			ShowProductionStatus(GetTransform(_prevProductionStatus), _productionStatusHideValue);
		}
		else if (_prevProductionStatus != ProductionStatusType.None && productionStatus != ProductionStatusType.None)
		{
			ShowProductionStatus(GetTransform(_prevProductionStatus), _productionStatusHideValue);
			ShowProductionStatus(GetTransform(productionStatus), _productionStatusShowValue);
		}
		else if (_prevProductionStatus == ProductionStatusType.None)
		{
			ShowProductionStatus(GetTransform(productionStatus), _productionStatusShowValue);
		}

		_prevProductionStatus = productionStatus;
	}

	private void OnConstructionProductionProgressChange(ProductionRecipe recipe, float progress)
	{
		// Ignores progress from nodes outside the current location, except values near 0, so the
		// bar can still reset.
		if(DataManager.GraphData.CurrentLocation != _baseNode.Construction.Location && !Mathf.Approximately(progress, 0f)) return;

		var size = _workProgressBarRenderer.size;
		// Maps 0..1 onto 0.._progressBarMaxValue. With a header width of 3.72, progress 0.5 gives
		// a width of 1.86.
		size.x = TokyoMath.Remap(progress, 0f, 1f, 0f, _progressBarMaxValue);
		_workProgressBarRenderer.size = size;
	}

	/// <summary>
	/// None and any unlisted value give null, which ShowProductionStatus ignores.
	/// </summary>
	private Transform GetTransform(ProductionStatusType productionStatus)
	{
		return productionStatus switch
		{
			ProductionStatusType.NoMaintenance => _noMaintenanceProductionStatus.transform,
			ProductionStatusType.NoResources => _noResourcesProductionStatus.transform,
			ProductionStatusType.Paused => _pauseProductionStatus.transform,
			_ => null
		};
	}

	private void ShowProductionStatus(Transform target, float endValue)
	{
		if (target == null) return;

		const float animationTime = 0.35f;
		TokyoLerp TakeTokyoLerp()
		{
			// The start Y is read when the lerp is built, not when it begins playing. The lerp is
			// created paused so it moves only after it is dequeued.
			var res = new TokyoLerp(target.localPosition.y, endValue, animationTime, EaseType.OutCubic);
			res.Pause();
			res.OnLerpUpdate += (lrp) =>
			{
				// Guards against the target being destroyed while the lerp is still updating.
				if (target == null) return;

				var pos = (Vector2)target.localPosition;
				pos.y = lrp.Value;
				target.localPosition = pos;
			};
			// When a lerp ends, it resumes whatever lerp is next at the head of the queue.
			res.OnLerpEnd += _ => PlayNextProductionStatusAnimationSequence();
			
			return res;
		}

		_productionStatusAnimationQueue.Enqueue(TakeTokyoLerp());
		// Also called right after enqueueing, so a new lerp does not wait for a lerp end to be
		// resumed.
		PlayNextProductionStatusAnimationSequence();
	}

	private void PlayNextProductionStatusAnimationSequence()
	{
		// An empty queue is normal here, for instance when a lerp ends with nothing left to play.
		if (_productionStatusAnimationQueue.Count == 0) return;

		_productionStatusAnimationQueue.Dequeue().Resume();
	}
	
	#endregion

	public void ShowOutOfMaintenanceRadiusStatusIcon(bool isShow)
	{
		_cursorOutOfMaintenanceRadius.gameObject.SetActive(isShow);
	}
}

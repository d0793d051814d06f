/*
 * Draws one link between nodes and shows its state through the colour keys of the link's path
 * renderer. Key 0 colours the whole link, keys 1 and 2 colour its ends, and key 3 opens a
 * transparent gap at the middle where the cost label sits. ShowCost toggles the label, and
 * UpdateCostPosition places it at the spline's midpoint and then resizes the gap to fit it. A
 * separate drag sprite marks the end being dragged.
 */
using Dreamteck.Splines;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class LinkView : MonoBehaviour
{
    [Header("Link")]
    [SerializeField] protected PathGenerator _renderer;
    [SerializeField] private SplineComputer _computer;
    [SerializeField] private MeshRenderer _meshRenderer;
    [Header("Cost")]
    [SerializeField] private Localize _costTextLocalize;
    [SerializeField] private TextMeshPro _costText;
    [Space]
    [FormerlySerializedAs("_dragSprite")] [SerializeField] private SpriteRenderer _dragSpriteRenderer;
    
    public void InitMeshRenderer()
    {
        _meshRenderer.sortingLayerName = "Link";
        _meshRenderer.sortingOrder = 5;
    }
    
    public void SetSortingLayer(bool isDrag)
    {
        // While it is being dragged, the link is drawn on the DragLink sorting layer so it is kept
        // apart from resting links.
        var id = isDrag ? SortingLayer.NameToID("DragLink") :
            SortingLayer.NameToID("Link");
        _meshRenderer.sortingLayerID = id;
    }
    
    public void SetClipColorModifiers(Vector2 clipRange)
    {
        // Key 1 is cut off at clipRange.x and key 2 starts at clipRange.y, so the end colours only
        // cover the outer parts of the link.
        var keys = _renderer.colorModifier.GetKeys();
        keys[1].end = clipRange.x;
        keys[2].start = clipRange.y;
        _renderer.colorModifier.SetKeys(keys);
    }

    public void SetLinkOverlapColor(bool isOverlap)
    {
        var keys = _renderer.colorModifier.keys;
        // The drag sprite is given the colour before its alpha changes, so it stays fully opaque
        // even when the link is shown at 0.75 alpha.
        var color = isOverlap ? ColorHelper.NegativeNodeColor : ColorHelper.PositiveNodeColor;
        _dragSpriteRenderer.color = color;
        color.a = isOverlap ? 0.75f : 1;
        keys[0].color = color;
        keys[1].color = color;
        keys[2].color = color;
        _renderer.colorModifier.keys = keys;
    }

    public void SetCornerStatus(PinType pinType, bool hasStorageSpace)
    {
        // In pins colour key 2 and every other pin type colours key 1, so each end of the link
        // shows whether its own node has storage space.
        var keyIndex = pinType == PinType.In ? 2 : 1;
        var keys = _renderer.colorModifier.keys;
        keys[keyIndex].color = hasStorageSpace ? ColorHelper.PositiveNodeColor : ColorHelper.NegativeNodeColor;
        _renderer.colorModifier.keys = keys;
    }

    public void SetRendererSize(float size)
    {
        _renderer.size = size;
    }

    public void ShowCost(bool isShow, bool isEnough = false)
    {
        // Returns early when the label already has the requested visibility, so the colour only
        // changes when the label is shown or hidden.
        if (isShow && _costTextLocalize.gameObject.activeInHierarchy) return;
        if (!isShow && !_costTextLocalize.gameObject.activeInHierarchy) return;
        _costText.color = isEnough ? ColorHelper.PositiveNodeColor : ColorHelper.NegativeNodeColor;
        _costTextLocalize.gameObject.SetActive(isShow);
    }

    public void SetCostText(string term)
    {
        // The " x1" suffix is set before the term, so the localized cost text is followed by that
        // suffix.
        _costTextLocalize.TermSuffix = " x1";
        _costTextLocalize.Term = term;
    }

    public void UpdateCostPosition()
    {
        // Runs before the visibility check so that hiding the label also restores the gap key's
        // opacity.
        UpdateCostLinkColorOffsets(_costTextLocalize.gameObject.activeInHierarchy);
        
        if (!_costTextLocalize.gameObject.activeInHierarchy) return;
        
        var centerSample = _computer.Evaluate(0.5f);
        // A fixed rotation is applied on top of the spline's own rotation at the midpoint to turn
        // the text into the link's orientation.
        var rotation = centerSample.rotation * Quaternion.Euler(-90, 90, 180);
        _costTextLocalize.transform.SetPositionAndRotation(centerSample.position, rotation);
    }

    private void UpdateCostLinkColorOffsets(bool isShow)
    {
        const int TextKeyIndex = 3;
        const float
            MaxPercentRange = 1,
            MinPercentRange = 0,
            CenterPercent = 0.5f,
            LowAlphaChannel = 0,
            Range = 1;
        
        if (!isShow)
        {
            var sampleColor = _renderer.colorModifier.keys[TextKeyIndex].color;
            sampleColor.a = MaxPercentRange;
            _renderer.colorModifier.keys[TextKeyIndex].color = sampleColor;
            return;
        }

        // Example: a link 10 units long with a label 2 wide and 0.5 high gives textLength 2 and
        // offsetPercent 3/10 = 0.3, so key 3 runs from 0.35 to 0.65 with alpha 0.
        var length = _computer.CalculateLength();
        var textRect = _costText.rectTransform.rect;
        var textLength = textRect.width < textRect.height ? textRect.height : textRect.width;
        var offsetPercent = (textLength + Range) / length;
        var keys = _renderer.colorModifier.keys;
        var color = _renderer.colorModifier.keys[TextKeyIndex].color;
        color.a = LowAlphaChannel;
        keys[TextKeyIndex].color = color;
        keys[TextKeyIndex].start = CenterPercent - offsetPercent / 2;
        keys[TextKeyIndex].end = CenterPercent + offsetPercent / 2;
        keys[TextKeyIndex].centerStart = MinPercentRange + 0.001f;
        keys[TextKeyIndex].centerEnd = MaxPercentRange - 0.001f;
        _renderer.colorModifier.keys = keys;
    }
    
    public void SetDragSpriteActive(bool isActive, bool isNeedSwap = false)
    {
        // Flip and active state are only written when they differ from the current value.
        if (_dragSpriteRenderer.flipX != isNeedSwap) _dragSpriteRenderer.flipX = isNeedSwap;
        if (_dragSpriteRenderer.gameObject.activeInHierarchy != isActive)
            _dragSpriteRenderer.gameObject.SetActive(isActive);
    }

    public void SetDragSpritePosition(Vector3 position)
    {
        _dragSpriteRenderer.transform.position = position;
    }
}

/*
 * Copies the source rect's height into the target rect on enable and whenever this object's rect
 * dimensions change, then marks each listed transform for a layout rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIResizerByTarget : MonoBehaviour
{
    [SerializeField] private RectTransform _srcTransform = null;
    [SerializeField] private RectTransform _targetTransform = null;
    [SerializeField] private List<RectTransform> _needUpdateTransforms = new List<RectTransform>();

    private void OnEnable()
    {
        UpdateRect();
    }

    private void OnRectTransformDimensionsChange()
    {
        UpdateRect();
    }

    private void UpdateRect()
    {
        // Uses sizeDelta.y, which equals the height only when the source's vertical anchors
        // coincide.
        _targetTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _srcTransform.sizeDelta.y);

        foreach (var rectTransform in _needUpdateTransforms)
        {
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }
}

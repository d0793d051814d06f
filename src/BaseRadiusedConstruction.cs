/*
 * Places the node's radius shape at the node center, sets it up from the construction data and
 * shows it at the end of Init unless a subclass overrides ShowRadiusOnInit; the public methods
 * toggle or highlight that shape.
 */
using System;
using ScriptableObjects;
using ScriptableObjects.ConstructionData;
using Tokyo;
using UnityEngine;


public class BaseRadiusedConstruction : BaseConstruction
{
    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        base.Init(config, baseNode);
        BaseNode.RadiusShape.transform.position = BaseNode.Center;
        BaseNode.RadiusShape.Init(config);

        ShowRadiusOnInit();
    }

    protected virtual void ShowRadiusOnInit()
    {
        ShowRadius(true);
    }

    public void ShowRadius(bool isShow)
    {
        BaseNode.RadiusShape.gameObject.SetActive(isShow);
    }

    public void HighlightRadius(bool isHighlight)
    {
        BaseNode.RadiusShape.Highlight(isHighlight);
    }
}

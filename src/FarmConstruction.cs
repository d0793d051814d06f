/*
 * Farm variant that starts with renovation and mining both on and relabels the two inspector
 * toggles as planting and gathering.
 */
using ScriptableObjects;
using ScriptableObjects.ConstructionData;
using Tokyo;


public class FarmConstruction : BaseRenovationResourceZonesConstruction
{
    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        IsRenovationEnable = true;
        IsMiningEnable = true;

        base.Init(config, baseNode);

        InspectorButtonHandlers[0].Term = "Terms/term.planting";
        InspectorButtonHandlers[1].Term = "Terms/term.gathering";
    }
}

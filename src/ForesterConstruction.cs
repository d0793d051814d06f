/*
 * Forester variant that starts with renovation off and mining on, set before base.Init, and
 * relabels the toggles as planting and cutting.
 */
using ScriptableObjects.ConstructionData;
using Tokyo;

public class ForesterConstruction : BaseRenovationResourceZonesConstruction
{
    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        IsRenovationEnable = false;
        IsMiningEnable = true;

        base.Init(config, baseNode);
        
        InspectorButtonHandlers[0].Term = "Terms/term.planting";
        InspectorButtonHandlers[1].Term = "Terms/term.cutting";
    }
}

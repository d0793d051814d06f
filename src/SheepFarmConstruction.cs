/*
 * Sheep farm variant with renovation and mining both on from the start; the toggles are relabeled
 * as growing and shearing after base.Init.
 */
using ScriptableObjects;
using ScriptableObjects.ConstructionData;
using Tokyo;

public class SheepFarmConstruction : BaseRenovationResourceZonesConstruction
{
    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        IsRenovationEnable = true;
        IsMiningEnable = true;

        base.Init(config, baseNode);
        
        InspectorButtonHandlers[0].Term = "Terms/term.growing";
        InspectorButtonHandlers[1].Term = "Terms/term.shearing";
    }
}

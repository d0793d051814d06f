/*
 * Adds renovation (planting) and mining toggles to a resource-zone construction and feeds them
 * into the base recipe filtering, the recipe roll and the saved data. In renovated zones a counter
 * keeps the harvested tile across productions until it has been harvested ResourcesByTile times,
 * then removes it. Switching a mode off while a recipe of that kind runs restarts production.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScriptableObjects.ConstructionData;
using ScriptableObjects.ResourceZone;
using Tokyo;
using UnityEngine;

public class BaseRenovationResourceZonesConstruction : BaseResourceZonesConstruction
{
    protected bool IsRenovationEnable { get; set; }
    protected bool IsMiningEnable { get; set; } = true;

    /// <summary>
    /// Harvests left on CurrentResourceTile; it counts down only in renovated zones.
    /// </summary>
    private int _cutProductionsLess;

    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        // Index 0 is renovation and index 1 is mining, and AdditionalApplySave and the subclasses
        // index them that way. The flags are read here, so subclasses set them before calling this
        // Init.
        InspectorButtonHandlers.Add(new UIConstructionInspectorButtonHandler("-need_text-", true,
            IsRenovationEnable,
            ToggleRenovationMode));
        InspectorButtonHandlers.Add(new UIConstructionInspectorButtonHandler("-need_text-",
            true,
            IsMiningEnable,
            ToggleMiningMode));

        base.Init(config, baseNode);
        // SourceResourceZone is only available after base.Init.
        _cutProductionsLess = SourceResourceZone.Config.ResourcesByTile;
    }

    protected override void SetCurrentResourceTile()
    {
        // With ResourcesByTile 3 in a renovated zone, harvests take the counter 3, 2, 1, 0 and the
        // tile is kept; at 0 the tile is removed and the counter reset to 3, so the next start
        // picks a new tile. In other zones the counter never moves, so every start picks a tile.
        if (_cutProductionsLess == SourceResourceZone.Config.ResourcesByTile || CurrentResourceTile == null) base.SetCurrentResourceTile();
    }

    protected override void HandleTileRemoving()
    {
        if (!SourceResourceZone.Config.IsRenovated) return;
        _cutProductionsLess--;

        if (_cutProductionsLess > 0 || CurrentResourceTile == null) return;
        SourceResourceZone.RemoveSingleTile(CurrentResourceTile.Position);
        _cutProductionsLess = SourceResourceZone.Config.ResourcesByTile;
    }

    protected void ToggleRenovationMode(UIConstructionInspectorButtonHandler handler)
    {
        IsRenovationEnable = !IsRenovationEnable;
        handler.ToggleState = IsRenovationEnable;
        HandleProductionOnModeChange(IsRenovationEnable, true);
    }

    protected void ToggleMiningMode(UIConstructionInspectorButtonHandler handler)
    {
        IsMiningEnable = !IsMiningEnable;
        handler.ToggleState = IsMiningEnable;
        HandleProductionOnModeChange(IsMiningEnable, false);
    }

    private void HandleProductionOnModeChange(bool modeStatus, bool isRenovationMode)
    {
        // Turning a mode on only starts production when none is active; turning it off aborts and
        // restarts production only when the running recipe is of the disabled kind.
        if (modeStatus && !IsProductionActive)
        {
            StartProduction();
        }
        else if (!modeStatus && IsProductionActive &&
                 _currentProductionRecipe.IsRenovation == isRenovationMode)
        {
            AbortProduction();
            StartProduction();
        }
    }

    /// <summary>
    /// These two overrides pass the toggle flags to the base class's
    /// CustomCutProductionRecipeRules.
    /// </summary>
    protected override bool IsEnableRenovation()
    {
        return IsRenovationEnable;
    }

    protected override bool IsEnableMining()
    {
        return IsMiningEnable;
    }

    protected override List<ProductionRecipe> CutOutOfStorageLimitsRecipes(List<ProductionRecipe> recipes)
    {
        List<ProductionRecipe> list = new List<ProductionRecipe>();
        foreach (var recipe in recipes)
        {
            // Keeps all non-renovation recipes, and renovation recipes only while renovation is
            // on.
            if (!recipe.IsRenovation || recipe.IsRenovation && IsRenovationEnable) list.Add(recipe);
        }

        return base.CutOutOfStorageLimitsRecipes(list);
    }

    /// <summary>
    /// While planting is on and both kinds exist, each non-renovation recipe gets RenovationAmount
    /// - 1 entries (RenovationAmount itself when that is 1 or less) against one renovation entry.
    /// With RenovationAmount 3 and two harvest recipes, the list holds 1 + 2*2 = 5 entries and
    /// planting is chosen with 1 in 5 odds.
    /// </summary>
    protected override ProductionRecipe RollRecipe(List<ProductionRecipe> productionRecipes)
    {
        // Uniform pick when planting is off or either kind of recipe is missing; only the first
        // renovation recipe gets weighted.
        if (!IsRenovationEnable) return productionRecipes[UnityEngine.Random.Range(0, productionRecipes.Count)];

        ProductionRecipe renovationRecipe = productionRecipes.FirstOrDefault(i => i.IsRenovation);
        if (renovationRecipe == null) return productionRecipes[UnityEngine.Random.Range(0, productionRecipes.Count)];

        List<ProductionRecipe> finalRenovationRecipes = new List<ProductionRecipe>();

        finalRenovationRecipes.Add(renovationRecipe);

        List<ProductionRecipe> miningRecipes = productionRecipes.FindAll(i => !i.IsRenovation);

        if (miningRecipes.Count == 0) return productionRecipes[UnityEngine.Random.Range(0, productionRecipes.Count)];

        int addAmount = SourceResourceZone.Config.RenovationAmount;
        if (addAmount > 1) addAmount--;
        
        for (int i = 0; i < addAmount; i++) finalRenovationRecipes.AddRange(miningRecipes);

        return finalRenovationRecipes[UnityEngine.Random.Range(0, finalRenovationRecipes.Count)];
    }
    

    protected override NodeSaveSchema.ConstructionSchema AppendToSaveSchema(NodeSaveSchema.ConstructionSchema schema)
    {
        schema.IsEnableRenovation = IsRenovationEnable;
        schema.IsEnableMining = IsMiningEnable;
        schema.CutProductionsLess = _cutProductionsLess;
        return schema;
    }

    protected override void AdditionalApplySave(NodeSaveSchema nodeSaveSchema)
    {
        // Going through the toggle methods keeps button state and production in step with the
        // loaded flags.
        if (nodeSaveSchema.Construction.IsEnableRenovation != IsRenovationEnable)
        {
            ToggleRenovationMode(InspectorButtonHandlers[0]);
        }
        
        if (nodeSaveSchema.Construction.IsEnableMining != IsMiningEnable)
        {
            ToggleMiningMode(InspectorButtonHandlers[1]);
        }
        
        // Restored after the toggles, so a production they restart picks its tile with the counter
        // set in Init.
        _cutProductionsLess = nodeSaveSchema.Construction.CutProductionsLess;
    }
}

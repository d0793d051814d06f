/*
 * Lists a construction's production recipes as rows and drives their progress bars from the
 * construction's progress event. Init builds one row per recipe, hides every row if the config
 * hides inactive recipes, hides rows that use a locked pin's stuff, and then subscribes;
 * OnInspectorClose unsubscribes. The progress handler reveals the section and the matching row
 * when a recipe progresses. For hide-inactive configs, it collapses everything again when progress
 * drops to about zero. Collapsing the section also takes the widget out of its parent layout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIRecipeInspectorWidget : UIBaseInspectorWidget
{
    [SerializeField] private GameObject _recipesRootContainer;
    [SerializeField] private LayoutElement _widgetLayoutElement;

    [SerializeField] private Transform _recipesContainer;
    private List<UIRecipesRow> _recipesRows;
    
    private BaseConstruction _baseConstruction;

    public override void Init(BaseConstruction baseConstruction)
    {
        // Constructions with zero or negative production time leave the widget unshown and
        // unsubscribed.
        if (baseConstruction.Config.BaseProductionTime <= 0f) return;

        _baseConstruction = baseConstruction;
        // Reactivates a section that an earlier HideAllRecipes may have collapsed.
        SetSectionActive(true);
        
        // The rows returned by the update are kept for progress lookups, and each one is
        // initialised with its recipe.
        _recipesRows = CollectionInstantiate.Update<ProductionRecipe, UIRecipesRow>(_recipesContainer, _baseConstruction.Config.Recipes, 
            (model, view) =>
            {
                view.Init(_baseConstruction.Config, model);
            }).ToList();

        if (_baseConstruction.Config.IsHideInactiveRecipes)
        {
            HideAllRecipes();
        }

        // Runs after the hide-all step. The progress handler later re-shows any row whose recipe
        // reports progress, without checking locks.
        HideLockedRecipes();

        _baseConstruction.OnProductionProgressChange += OnProductionProgressChange;
        
        base.Init(_baseConstruction);
    }

    private void OnProductionProgressChange(ProductionRecipe recipe, float progress)
    {
        // Progress of about zero collapses the whole section before any row lookup, so no row
        // keeps a zero value visible.
        if (_baseConstruction.Config.IsHideInactiveRecipes && 
            Mathf.Approximately(progress, 0f))
        {
            HideAllRecipes();
            return;
        }
        
        UIRecipesRow recipeRow = _recipesRows.FirstOrDefault(i => i.Recipe == recipe);
        // Progress for a recipe that has no row is ignored.
        if (recipeRow == null) return;

        SetSectionActive(true);
        
        if (!recipeRow.gameObject.activeInHierarchy)
        {
            recipeRow.gameObject.SetActive(true);
        }
        
        recipeRow.SetProgress(progress);
    }

    private void SetSectionActive(bool isActive)
    {
        _recipesRootContainer.SetActive(isActive);
        // ignoreLayout removes the collapsed widget from the parent layout, so it takes up no
        // space.
        _widgetLayoutElement.ignoreLayout = !isActive;
    }

    private void HideAllRecipes()
    {
        SetSectionActive(false);
        foreach (var recipeRow in _recipesRows)
        {
            recipeRow.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// A row is hidden when any input or output uses a stuff whose pin on the node is still locked.
    /// </summary>
    private void HideLockedRecipes()
    {
        // Collects the stuff types of pins whose config is not unlocked; each input and output is
        // then checked against this list.
        var lockedStuffs = _baseConstruction.BaseNode.PinsList
            .Where(i => i.Config.IsUnlocked == false)
            .Select(pin => pin.Config.StuffType)
            .ToList();
        
        foreach (var recipeRow in _recipesRows)
        {
            if (recipeRow.Recipe.In.Any(i => lockedStuffs.Contains(i.Stuff)) || 
                recipeRow.Recipe.Out.Any(x => lockedStuffs.Contains(x.Stuff))
            )
            {
                recipeRow.gameObject.SetActive(false);
            }
        }
    }

    public override void OnInspectorClose()
    {
        // Guards against a close without a completed Init, where no handler was added.
        if (_baseConstruction != null)
        {
            _baseConstruction.OnProductionProgressChange -= OnProductionProgressChange;
        }
        base.OnInspectorClose();
    }
}

/*
 * One row of input and output stuff icons with a timer and a progress slider, used in two modes.
 * The recipe Init fills inputs and outputs and shows the production time. The maintenance Init
 * fills only the input side with maintenance costs, hides the outputs and the timer, and returns
 * the created views so the caller can recolour them. Both modes reset progress to zero, and cost
 * entries with no stuff show the construction's resource zone instead.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIRecipesRow : MonoBehaviour
{
    [SerializeField] private Transform _inputStuffContainer = null;
    [SerializeField] private Transform _outputStuffContainer = null;

    [SerializeField] private TextMeshProUGUI _timer = null;
    [SerializeField] private Slider _slider = null;

    public ProductionRecipe Recipe { get; private set; }

    public void Init(ConstructionData constructionData, ProductionRecipe recipe)
    {
        Recipe = recipe;

        // Re-shown because the maintenance Init hides it, and the same row object may be used in
        // either mode.
        _outputStuffContainer.gameObject.SetActive(true);

        // A renovation recipe whose inputs all lack a stuff shows no input icons; otherwise,
        // inputs without a stuff render as the resource zone.
        var inputs = recipe.In.All(i => i.Stuff == null) && recipe.IsRenovation
            ? new List<CostElement>()
            : recipe.In;
        CollectionInstantiate.Update<CostElement, UIStuffShort>(_inputStuffContainer, inputs,
            (model, view) => { InitView(view, model, constructionData.SourceResourceZone); });
        CollectionInstantiate.Update<CostElement, UIStuffShort>(_outputStuffContainer, recipe.Out,
            (model, view) => { InitView(view, model, constructionData.SourceResourceZone); });

        _timer.gameObject.SetActive(true);
        // The timer shows the config's base production time, not a per-recipe value.
        _timer.text = StringHelper.ParseTime(constructionData.BaseProductionTime);

        SetProgress(0f);
    }

    public List<UIStuffShort> Init(ConstructionData constructionData)
    {
        // The views are returned so the maintenance widget can recolour each cost item later.
        var initedRows = CollectionInstantiate
            .Update<CostElement, UIStuffShort>(_inputStuffContainer, constructionData.MaintenanceCost,
                (model, view) => { InitView(view, model, constructionData.SourceResourceZone); })
            .ToList();

        _outputStuffContainer.gameObject.SetActive(false);
        _timer.gameObject.SetActive(false);
        SetProgress(0f);
        
        return initedRows;
    }

    private void InitView(UIStuffShort view, CostElement costElement, ResourceZoneDataSO resourceZoneData)
    {
        if (costElement.Stuff == null)
        {
            view.Init(resourceZoneData);
        }
        else
        {
            view.Init(costElement);
        }
    }
    
    public void SetProgress(float progress)
    {
        // A row without a slider accepts progress and does nothing with it.
        if (_slider == null) return;

        _slider.value = progress;
    }
}

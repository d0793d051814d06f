/*
 * Runs the build menu window. On Open it collects the chain buttons under a root, hides the ones
 * whose construction is not offered in the current location or whose unlock research is
 * unavailable, subscribes to the rest and fills the category tabs with the location's tiers. A tab
 * change shows only that tier's buttons and reselects either the button last chosen for that tier
 * in this location or the tier's first button. Selecting a chain button highlights it and shows
 * its construction's schema. ShowDetails fills a details panel with recipe, cost and maintenance
 * rows, recolouring the cost rows while the location's storage changes. OnDisable unsubscribes and
 * hides the panel.
 */
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Tokyo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using static CALLENEX.Instance;
using Debug = UnityEngine.Debug;

namespace CALLENEX.UI
{
    public class UIBuildMenu : UIBaseWindow
    {
        [SerializeField] private GraphData _graphData;
        [Header("Chain Buttons")]
        [SerializeField] private Transform _chainButtonsRoot;
        [Header("Schema")]
        [SerializeField] private UIBuildMenuSchema _schemaViewer;
        [Header("Category Tabs")]
        [SerializeField] private UISliderTabs _uiSliderTabs;
        [Header("Details Area")]
        [SerializeField] private I2.Loc.Localize _detailsAreaTitleLoc;
        [SerializeField] private GameObject _detailsAreaContainer;
        [SerializeField] private GameObject _detailsAreaRecipesContainer;
        [SerializeField] private GameObject _detailsAreaMaintenanceContainer;
        [SerializeField] private TextMeshProUGUI _recipesTimer;
        [Space]
        [SerializeField] private Transform _costRowContainer;
        [SerializeField] private Transform _maintenanceRowContainer;
        [SerializeField] private Transform _recipesRowContainer;

        /// <summary>
        /// Buttons left after Open's filtering. The list is rebuilt from the root's children on
        /// every Open.
        /// </summary>
        private List<UIBuildMenuChainButton> _chainButtons;
        /// <summary>
        /// Cost rows from the last ShowDetails. HandleResourcesStatus looks them up here by stuff
        /// type to recolour them.
        /// </summary>
        private List<UIStuffRow> _costList = new();
        /// <summary>
        /// Holds the storage subscription of the construction whose details are shown. It is
        /// cleared before each ShowDetails and on disable, so only one construction is watched at a
        /// time.
        /// </summary>
        private CompositeDisposable _storageStorageObsrv = new();

        private ResearchManager _researchManager;
        private QuestManager _questManager;

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _researchManager = ServiceLocator.Current.Get<ResearchManager>();
            _questManager = ServiceLocator.Current.Get<QuestManager>();

            // Passing true includes inactive children, so buttons hidden by an earlier Open are
            // found and filtered again.
            _chainButtons = _chainButtonsRoot.GetComponentsInChildren<UIBuildMenuChainButton>(true).ToList();
            
            List<UIBuildMenuChainButton> toExcept = new List<UIBuildMenuChainButton>();
            foreach (var btn in _chainButtons.Where((btn) => !_graphData.CurrentLocation.GetLocationConstructions().Contains(btn.TargetConfig)))
            {
                btn.gameObject.SetActive(false);
                toExcept.Add(btn);
            }

            // A button can fail both filters and be added to toExcept twice. Except still removes
            // it once.
            foreach (var btn in _chainButtons.Where((btn) => btn.TargetConfig.UnlockByResearch != null && !_researchManager.IsResearchAvailable(btn.TargetConfig.UnlockByResearch)))
            {
                btn.gameObject.SetActive(false);
                toExcept.Add(btn);
            }

            // Except is set-based, so the result keeps each remaining button once, in its original
            // order.
            _chainButtons = _chainButtons.Except(toExcept).ToList();

            foreach (var btn in _chainButtons)
            {
                // OnDisable removes this handler again. Without that, each Open would add one more
                // call per click.
                btn.OnButtonClick += OnBuildMenuChainButtonClick;
            }

            _questManager.SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.OpenBuildMenu);

            BaseDataSO latestTier = GetLatestOpenTier();
            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(new List<BaseDataSO>(DataManager.GetAvailableTiersInLocation(_graphData.CurrentLocation)), latestTier);
            // With nothing remembered for this location, the first remaining button is selected.
            // This needs at least one button to survive the filters.
            if (latestTier == null)
            {
                OnBuildMenuChainButtonClick(_chainButtons[0]);
            }

            base.Open(uiManager, windowParams, windowEvents);

            OnWindowOpened?.Invoke();
        }

        /// <summary>
        /// Remembers, per location, the tier and chain button chosen last; every chain-button
        /// selection overwrites it. Example: choosing button B of tier T2 in location L stores L →
        /// (T2, B). Returning to tab T2 reselects B, while any other tab finds no match and falls
        /// back to its first button.
        /// </summary>
        private Dictionary<LocationData, (BaseDataSO, UIBuildMenuChainButton)> _latestOpen = new();

        private BaseDataSO GetLatestOpenTier()
        {
            // Null means nothing was chosen in this location yet, which makes Open select the
            // first chain button.
            if (_latestOpen.ContainsKey(_graphData.CurrentLocation))
            {
                return _latestOpen[_graphData.CurrentLocation].Item1;
            }
            return null;
        }

        private UIBuildMenuChainButton GetLatestOpenButton(BaseDataSO tier)
        {
            if (!_latestOpen.ContainsKey(_graphData.CurrentLocation))
            {
                return null;
            }

            // A button is returned only when the remembered tier is the one asked for, so other
            // tabs get null.
            if (_latestOpen[_graphData.CurrentLocation].Item1 == tier)
            {
                return _latestOpen[_graphData.CurrentLocation].Item2;
            }
            return null;
        }

        private void SetLatestOpen(BaseDataSO tier, UIBuildMenuChainButton btn)
        {
            if (!_latestOpen.ContainsKey(_graphData.CurrentLocation))
            {
                _latestOpen.Add(_graphData.CurrentLocation, (tier, btn));
            }
            else
            {
                _latestOpen[_graphData.CurrentLocation] = (tier, btn);

            }
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            // EnableByCategory shows only the buttons whose tier equals the chosen tab, besides
            // the content check.
            foreach (var btn in _chainButtons)
            {
                btn.EnableByCategory(baseData);
            }

            UIBuildMenuChainButton latestButton = GetLatestOpenButton(baseData);

            if (latestButton != null)
            {
                OnBuildMenuChainButtonClick(latestButton);
            }
            else
            {
                // Fallback: the first button of this tier in the filtered list.
                UIBuildMenuChainButton defaultBtn = _chainButtons.FirstOrDefault((i) => i.Tier == baseData);

                if (defaultBtn != null)
                {
                    OnBuildMenuChainButtonClick(defaultBtn);
                }
                else
                {
                    Debug.LogError($"UIBuildMenu: Nothing buttons in {baseData} found");
                }
            }
            HideDetails();
        }

        private void OnDisable()
        {
            _storageStorageObsrv?.Clear();
            foreach (var btn in _chainButtons)
            {
                btn.OnButtonClick -= OnBuildMenuChainButtonClick;
            }
            _uiSliderTabs.OnTabChange -= OnTabChange;
            HideDetails();
        }

        /// <summary>
        /// Shared by clicks, tab changes and Open. It toggles every button's look, shows the schema
        /// for the chosen one and records it for its tier.
        /// </summary>
        private void OnBuildMenuChainButtonClick(UIBuildMenuChainButton btn)
        {
            foreach (var elementBtn in _chainButtons)
            {
                bool isSelect = elementBtn == btn;
                elementBtn.SetToggleStatus(isSelect);

                if (isSelect)
                {
                    _schemaViewer.Show(this, btn.TargetConfig, btn.TreeDepth);
                    SetLatestOpen(btn.Tier, btn);
                }
            }
            // Open details belong to a hover on the previous schema, so they are closed.
            HideDetails();
        }

        public void ShowDetails(ConstructionData config)
        {
            // Drops the subscription of the previously shown construction, so its handler can no
            // longer recolour the new rows.
            _storageStorageObsrv?.Clear();
            _detailsAreaContainer.gameObject.SetActive(true);
            _detailsAreaTitleLoc.Term = config.LocTerm();
            _recipesTimer.text = StringHelper.ParseTime(config.BaseConstructionTime);

            // Builds one recipe row per recipe under the container, each initialised with the
            // construction and its recipe.
            CollectionInstantiate.Update<ProductionRecipe, UIRecipesRow>(_recipesRowContainer, config.Recipes, (recipe, view) => view.Init(config, recipe));
            _detailsAreaRecipesContainer.SetActive(config.Recipes.Count > 0);

            // Only the cost rows are kept, because they are the only rows recoloured later.
            _costList = CollectionInstantiate.Update<CostElement, UIStuffRow>(_costRowContainer, config.CostList, (element, view) => view.Init(element)).ToList();

            // Sets the initial colours before any storage change arrives.
            HandleResourcesStatus(config);

            // ObserveReplace emits when a value in this location's storage is replaced, and each
            // emission re-checks every cost.
            _graphData.GlobalStuffStorage[_graphData.CurrentLocation.ID].ObserveReplace().Subscribe((x) =>
            {
                HandleResourcesStatus(config);
            }).AddTo(_storageStorageObsrv);

            CollectionInstantiate.Update<CostElement, UIStuffRow>(_maintenanceRowContainer, config.MaintenanceCost, (element, view) => view.Init(element));
            _detailsAreaMaintenanceContainer.SetActive(config.MaintenanceCost.Count > 0);
        }

        private void HandleResourcesStatus(ConstructionData config)
        {
            LocationData currentLocation = _graphData.CurrentLocation;
            foreach (var cost in config.CostList)
            {
                // Light colour when the location's global storage holds enough of that stuff,
                // negative colour otherwise. If no row has the stuff type, the null-conditional
                // skips it. If two costs share a type, Find always colours the first row.
                Color uiColor = _graphData.IsGlobalStuffEnough(currentLocation, cost) ? ColorHelper.LightUIColor : ColorHelper.NegativeUIColor;
                _costList?.Find((i) => i.SType == cost.Stuff)?.SetColor(uiColor);
            }
        }

        /// <summary>
        /// Called by the hover relay on pointer exit, by selection and tab changes, and on disable.
        /// </summary>
        public void HideDetails()
        {
            _detailsAreaContainer.gameObject.SetActive(false);
        }
    }
}

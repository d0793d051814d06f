/*
 * Research window: it lists available researches as items grouped into category tabs and shows a
 * details panel with name, description, time and cost for the item a child asks about. Open sets
 * up the manager and tabs, OnTabChange rebuilds the item list for one category, and items call
 * ShowDetails and HideDetails. While details are shown, one subscription on the cost location's
 * global storage recolours each cost row as amounts change; it is cleared on the next ShowDetails
 * and on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using TMPro;
using UnityEngine;
using UniRx;

namespace CALLENEX.UI
{
    public class UIResearchMenu : UIBaseWindow
    {
        [SerializeField] GraphData _graphData = null;
        [SerializeField] LocationData _costTargetLocation;
        [SerializeField] List<UITerm> _categories = new List<UITerm>();
        [Space]
        [SerializeField] UISliderTabs _uiSliderTabs;
        [SerializeField] Transform _researchItemsContainer = null;
        
        [Header("Details Area")]
        [SerializeField] Localize _detailsAreaTitleLoc = null;
        [SerializeField] Localize _detailsAreaDescriptionLoc = null;
        [SerializeField] TextMeshProUGUI _detailsTimeText = null;
        [SerializeField] GameObject _detailsAreaContainer = null;
        [SerializeField] Transform _costRowContainer;

        /// <summary>
        /// Holds the single storage subscription of the shown details; clearing it before
        /// subscribing again keeps only the current research observed.
        /// </summary>
        readonly CompositeDisposable _globalStuffStorageObsrv = new CompositeDisposable();
        List<UIStuffRow> _costList = new List<UIStuffRow>();
        ResearchManager _researchManager;
        BaseDataSO _selectedTab;

        void OnDisable()
        {
            _globalStuffStorageObsrv?.Clear();
            _uiSliderTabs.OnTabChange -= OnTabChange;
        }

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            HideDetails();
            _researchManager = ServiceLocator.Current.Get<ResearchManager>();
            ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.OpenResearchMenu, null);
            // Categories come from available researches in the order DataManager returns them,
            // with duplicates removed, so a category with no available research gets no tab.
            var availableSortedCategories = DataManager.GetAvailableResearches().Select(i => (BaseDataSO)i.Category).Distinct().ToList();
            // Subscribed before Init, so any tab change raised during Init already reaches
            // OnTabChange; _selectedTab restores the last tab seen.
            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(availableSortedCategories, _selectedTab, null);

            base.Open(uiManager, windowParams, windowEvents);
            OnWindowOpened?.Invoke();
        }

        void OnTabChange(BaseDataSO baseData)
        {
            _selectedTab = baseData;
            var availableResearches = DataManager.GetAvailableResearches().Where(i => i.Category == baseData).ToList();

            // Items are created or reused under the container and each gets the manager and this
            // menu, which it calls back on hover.
            CollectionInstantiate.Update(_researchItemsContainer, availableResearches,
                                            (ResearchConfigSO config, UIResearchMenuItem view) => view.Init(config, _researchManager, this));
        }

        public void ShowDetails(ResearchConfigSO config)
        {
            _globalStuffStorageObsrv?.Clear();
            _detailsAreaContainer.gameObject.SetActive(true);

            _detailsAreaTitleLoc.Term = config.NameTerm;
            _detailsAreaDescriptionLoc.Term = config.DescriptionTerm;
            _detailsTimeText.text = StringHelper.ParseTime(config.Time);
            // Cost rows are kept so HandleResourcesStatus can find each one by its stuff type.
            _costList = CollectionInstantiate.Update(_costRowContainer, config.Cost, (CostElement element, UIStuffRow view) => view.Init(element, 0)).ToList();
            HandleResourcesStatus(config);

            _graphData.GlobalStuffStorage[_costTargetLocation.ID].ObserveReplace()
                .Subscribe(x =>
                {
                    HandleResourcesStatus(config);
                })
                .AddTo(_globalStuffStorageObsrv);
        }

        void HandleResourcesStatus(ResearchConfigSO config)
        {
            foreach (var cost in config.Cost)
            {
                var color = _graphData.IsGlobalStuffEnough(_costTargetLocation, cost)
                    ? ColorHelper.LightUIColor
                    : ColorHelper.NegativeUIColor;
                
                _costList.Find(i => i.SType == cost.Stuff)?.SetColor(color);
            }
        }

        public void HideDetails()
        {
            _detailsAreaContainer.gameObject.SetActive(false);
        }
    }
}

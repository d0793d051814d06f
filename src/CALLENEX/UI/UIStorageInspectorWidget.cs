/*
 * Inspector widget for storage constructions that lists the current location's stored stuff
 * grouped by tier tabs and category sections. Init builds a tier-to-stuff map, opens the tabs, and
 * subscribes to storage replacements and global stat updates; each tab change rebuilds rows and
 * records them in _uiStuffList so live updates find them. OnInspectorClose clears the rows, the
 * subscription and both event handlers, so Init and OnInspectorClose must come in pairs.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using JetBrains.Annotations;
using CALLENEX.Data;
using Tokyo;
using UnityEngine;
using UniRx;

namespace CALLENEX.UI
{
    public class UIStorageInspectorWidget: UIBaseInspectorWidget
    {
        [Header("Storage Widget")]
        [SerializeField] GraphData _graphData = null;
        [Space]
        [SerializeField] UISliderTabs _uiSliderTabs;
        [SerializeField] Transform _tiersContainer = null;

        readonly List<UIStuffRow> _uiStuffList = new List<UIStuffRow>();
        /// <summary>
        /// Maps each tier to the stuff shown on its tab; a stuff type appears under at most one
        /// tier.
        /// </summary>
        [CanBeNull] Dictionary<TierData, List<StuffType>> _stuffList = new Dictionary<TierData, List<StuffType>>();
        [CanBeNull] List<TierData> _tiersList;
        BaseDataSO _latestOpenTab;
        CompositeDisposable _storageStorageObsrv = new CompositeDisposable();
        MaintenanceManager _maintenanceManager;

        public override void Init(BaseConstruction baseConstruction)
        {
            // Non-storage constructions return here, so base.Init and every subscription are
            // skipped.
            if (!DataManager.Constructions.Storages.Contains(baseConstruction.Config))
            {
                return;
            }

            _maintenanceManager = ServiceLocator.Current.Get<MaintenanceManager>();
            _stuffList.Clear();
            _uiStuffList.Clear();
            _tiersList = DataManager.GetAvailableTiersInLocation(_graphData.CurrentLocation).ToList();
            FillStuffList();
            _uiSliderTabs.OnTabChange += OnTabChange;
            // The callback chooses each tab's label term; _latestOpenTab reopens the last tab
            // seen.
            _uiSliderTabs.Init(new List<BaseDataSO>(_tiersList), _latestOpenTab, OnCustomLocalizationObjectCallback);
            _graphData.GlobalStuffStorage[_graphData.CurrentLocation.ID].ObserveReplace()
                .Subscribe(x =>
                {
                    UpdateStuffRow(x.Key, x.NewValue);
                })
                .AddTo(_storageStorageObsrv);
            
            // Global stat updates refresh the balance status of the rows now shown.
            _graphData.OnGlobalStatUpdated += UpdateStatusByGlobalStat;
            base.Init(baseConstruction);
        }

        void FillStuffList()
        {
            var stuffListDistinct = new List<StuffType>();
            foreach (var tier in _tiersList)
            {
                // Except removes stuff already given to an earlier tier: if tiers A and B both
                // offer X, only A lists it.
                var stuffOfTier = DataManager.GetAvailableStuffs(tier, _graphData.CurrentLocation).Except(stuffListDistinct).ToList();
                stuffListDistinct.AddRange(stuffOfTier);
                _stuffList.Add(tier, stuffOfTier);
            }
            
            if (_stuffList.Count == 0)
            {
                return;
            }

            // The first key the dictionary yields receives unlocked output stuff from the
            // location's gameplay nodes that no tier lists.
            var storageTier = _stuffList.Keys.FirstOrDefault();
            if (storageTier == null)
            {
                return;
            }

            var gameplayConstructions = MBSingleton<GraphManager>.Instance().GetCurrentLocationGameplayNodes();
            
            foreach (var bc in gameplayConstructions)
            {
                foreach (var outStuffType in bc.Config.PinsOut.Where(p => p.IsUnlocked).Select(i => i.StuffType))
                {
                    // stuffListDistinct is not extended here, so this check stops a type output by
                    // two constructions being added twice.
                    if (_stuffList[storageTier].Contains(outStuffType))
                    {
                        continue;
                    }

                    if (stuffListDistinct.Contains(outStuffType))
                    {
                        continue;
                    }

                    _stuffList[storageTier].Add(outStuffType);
                }
            }
        }

        void UpdateStuffRow(StuffType stuff, int newValue)
        {
            // Storage changes for stuff not on the open tab find no row and are ignored.
            var targetRow = _uiStuffList.Find(i => i.SType == stuff);
            if (targetRow == null)
            {
                return;
            }

            targetRow.UpdateCount(newValue);
        }

        string OnCustomLocalizationObjectCallback(BaseDataSO data)
        {
            var tierData = data as TierData;
            // With more than four tiers tabs use the short term: five tiers give short labels,
            // four give full ones.
            if (tierData != null && _tiersList.Count() > 4)
            {
                return tierData.LocTermShort();
            }

            return data.LocTerm();
        }

        void UpdateStuffList(BaseDataSO targetTier)
        {
            // Rows are registered again below as the new tab is built.
            _uiStuffList?.Clear();
            var currentLocationID = _graphData.CurrentLocation.ID;
            var tierData = (TierData)targetTier;
            if (!_stuffList.ContainsKey(tierData))
            {
                Debug.LogError("[CALLENEX] Incorrect _stuffList filled");
                return;
            }

            var stuffs = _stuffList[tierData];
            // Category sections are distinct and sorted by the CategoryType ordering.
            var categories = stuffs.Select(x => x.Category).Distinct().OrderBy(i => i);
            
            CollectionInstantiate.Update(_tiersContainer, categories,
                (CategoryType category, UIStorageInspectorWidgetCategoryElement categoryElement) =>
                {
                    var stuffOfCategory = stuffs.Where(i => i.Category == category);
                    categoryElement.SetName(category);
                    
                    CollectionInstantiate.Update(categoryElement.StuffsContainer, stuffOfCategory,
                        (StuffType model, UIStuffRow view) =>
                        {
                            // Each row starts with the current amount and the location's storage
                            // limit.
                            view.Init(model, _graphData.GlobalStuffStorage[currentLocationID][model],
                                _graphData.GlobalStuffStorageLimit[currentLocationID]);
                            _uiStuffList.Add(view);
                        });
                }
            );
            // Balance status is refreshed at once rather than waiting for the next global stat
            // update.
            UpdateStatusByGlobalStat();
        }

        void OnTabChange(BaseDataSO baseData)
        {
            UpdateStuffList(baseData);
            _latestOpenTab = baseData;
        }
        
        void UpdateStatusByGlobalStat()
        {
            foreach (var uiStuffRow in _uiStuffList)
            {
                //balance
                var delta = _graphData.GetGlobalStuffStatDelta(_graphData.CurrentLocation.ID, uiStuffRow.SType);
                //maintenance
                delta += _maintenanceManager.CalculateDeficit(_graphData.CurrentLocation.ID, uiStuffRow.SType);
                // The row's status gets the sum of both terms, not either one alone.
                uiStuffRow.SetBalanceStatus(delta);
            }
        }

        public override void OnInspectorClose()
        {
            _uiStuffList?.Clear();
            _storageStorageObsrv?.Clear();
            _uiSliderTabs.OnTabChange -= OnTabChange;
            _graphData.OnGlobalStatUpdated -= UpdateStatusByGlobalStat;
            
            base.OnInspectorClose();
        }
    }
}

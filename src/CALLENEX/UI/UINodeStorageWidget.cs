/*
 * Inspector widget listing a construction's incoming and outgoing stored stuff. Init returns early
 * for constructions in the storages list, or when neither side has an unlocked pin among the
 * stored types. Resource-zone sources always show their incoming side. When shown, it sizes both
 * grids, builds one row per stored type and subscribes to value changes to update the counts.
 * Subscriptions are collected in _storageObsrv and cleared in OnInspectorClose; base.Init is
 * reached only when something is displayed.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UINodeStorageWidget : UIBaseInspectorWidget
    {
        [Header("Storage Widget")]
        [SerializeField] private GameObject _inRootContainer;
        [SerializeField] private GameObject _outRootContainer;
        [SerializeField] private Transform _inStuffContainer;
        [SerializeField] private Transform _outStuffContainer;
        [SerializeField] private GridLayoutGroup _inGridLayout;
        [SerializeField] private GridLayoutGroup _outGridLayout;
        [SerializeField] private UIResourceZoneWidgetElement _resourceZoneContainer;

        private readonly List<UIStuffRow> _inStuffList = new List<UIStuffRow>();
        private readonly List<UIStuffRow> _outStuffList = new List<UIStuffRow>();
        
        private CompositeDisposable _storageObsrv = new CompositeDisposable();
    
        public override void Init(BaseConstruction baseConstruction)
        {
            if (DataManager.Constructions.Storages.Contains(baseConstruction.Config)) return;
            
            SetupResourceZone(baseConstruction);
            // Each stored type is looked up in the matching pin list; a side is shown if any of
            // its stored types has an unlocked pin.
            var showOutElements = baseConstruction.OutcomeStorage.Keys
                .Select(stuffType => baseConstruction.Config.PinsOut.Find(i => i.StuffType == stuffType))
                .Count(pinConfig => pinConfig.IsUnlocked) > 0;
            var showInElements =
                baseConstruction.Config.SourceResourceZone != null || // Dirty hack to display incomes pins of Resource Hub
                baseConstruction.IncomeStorage.Keys.Select(stuffType => baseConstruction.Config.PinsIn.Find(i => i.StuffType == stuffType))
                    .Count(pinConfig => pinConfig.IsUnlocked) > 0;
            if (!showInElements && !showOutElements) return;

            _inRootContainer.SetActive(showInElements);
            _outRootContainer.SetActive(showOutElements);
            // With both sides visible each grid gets 2 columns; a lone side gets 4.
            _inGridLayout.constraintCount = showOutElements ? 2 : 4;
            _outGridLayout.constraintCount = showInElements ? 2 : 4;

            // Setup storage items
            SetupElements(_inStuffContainer, baseConstruction.IncomeStorage, baseConstruction.Config.PinsIn, _inStuffList);
            SetupElements(_outStuffContainer, baseConstruction.OutcomeStorage, baseConstruction.Config.PinsOut, _outStuffList);
        
            base.Init(baseConstruction);
        }

        private void SetupResourceZone(BaseConstruction baseConstruction)
        {
            _resourceZoneContainer.gameObject.SetActive(baseConstruction.Config.SourceResourceZone != null);
            if (baseConstruction.Config.SourceResourceZone == null) return;
            
            _resourceZoneContainer.Init(baseConstruction);
        }

        private void SetupElements(Transform stuffContainer, ReactiveDictionary<StuffType, int> storageDict, List<PinConfig> pinConfigs, List<UIStuffRow> stuffList)
        {
            stuffContainer.gameObject.SetActive(storageDict.Count > 0);
            // The subscription below searches the views returned here.
            stuffList = CollectionInstantiate.Update<KeyValuePair<StuffType, int>, UIStuffRow>(stuffContainer, storageDict, (model, view) =>
            {
                var pinConfig = pinConfigs.Find(i => i.StuffType == model.Key);
                view.Init(model.Key, model.Value, pinConfig.StorageLimit);
                // Locked pins still get an initialised row, but it is hidden.
                if (!pinConfig.IsUnlocked) view.gameObject.SetActive(false);
            }).ToList();

            if (storageDict.Count <= 0) return;
            // Only replacements of existing keys are observed, so a type added later gets no row;
            // types without a row are skipped.
            storageDict.ObserveReplace().Subscribe((x)=>
            {
                var uiStuffRow = stuffList.Find(i => i.SType == x.Key);
                uiStuffRow?.UpdateCount(x.NewValue);
            }).AddTo(_storageObsrv);
        }

        public override void OnInspectorClose()
        {
            // Clear disposes the current subscriptions and leaves the CompositeDisposable usable
            // for the next Init.
            _storageObsrv?.Clear();
            base.OnInspectorClose();
        }
    }
}

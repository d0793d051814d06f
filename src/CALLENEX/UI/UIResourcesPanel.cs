/*
 * Shows a row per resource the current zone makes available, limited to the resource-bar list,
 * with each amount and the zone's limit. On each zone change it drops the old subscription,
 * watches the new zone's storage for replaced values and redraws when a bar resource changes.
 */
using UniRx;
using System.Linq;

namespace CALLENEX.UI
{
    public class UIResourcesPanel : UIBasePanel
    {
        private readonly CompositeDisposable _resourcePanelObservers = new CompositeDisposable();

        [UnityEngine.SerializeField] private Data.GraphData _graphData;
        [UnityEngine.SerializeField] private Data.DataStorage _dataStorage;

        /// <summary>
        /// Nothing is drawn on enable; the bar fills on the next zone change.
        /// </summary>
        private void OnEnable()
        {
            _graphData.OnCurrentMissionZoneChanged += UpdateSubscribes;
        }

        private void OnDisable()
        {
            _resourcePanelObservers?.Clear();
            _graphData.OnCurrentMissionZoneChanged -= UpdateSubscribes;
        }

        private void UpdateBar()
        {
            // The ID keys both the zone's storage and its limit.
            var locationID = _graphData.CurrentLocation.ID;
            var availableStuffs = DataManager.GetAvailableStuffs(_graphData.CurrentLocation);
            // Keeps the resource-bar order and skips types not available here; e.g. bar [A, B, C]
            // with available {C, A} gives [A, C].
            var stuffs = _dataStorage.ResourceBarStuffs.FindAll(i => availableStuffs.Contains(i));

            CollectionInstantiate.Update<StuffType, UIStuffRow>(transform, stuffs, (model, view) =>
            {
                view.Init(model, _graphData.GlobalStuffStorage[locationID][model], _graphData.GlobalStuffStorageLimit[locationID]);
            });
        }
        
        private void UpdateSubscribes(LocationData location)
        {
            // Clearing first keeps only one zone's storage observed.
            _resourcePanelObservers?.Clear();
            // ObserveReplace fires when an existing key's value is replaced, not when keys are
            // added or removed.
            _graphData.GlobalStuffStorage[location.ID].ObserveReplace().Subscribe(x =>
                {
                    if (_dataStorage.ResourceBarStuffs.Contains(x.Key))
                    {
                        UpdateBar();
                    }
                })
                .AddTo(_resourcePanelObservers).AddTo(this);
            // Drawn once directly so the new zone shows before any value changes.
            UpdateBar();
        }

    }
}

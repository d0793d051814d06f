/*
 * Shows game speed options as slider tabs and keeps them in step with GameManager's speed both
 * ways: a tab click sets the speed, and a speed change moves the selector. Show builds the tabs
 * before activating and subscribes to speed changes a frame later; Hide detaches the tab handler
 * and drops that subscription.
 */
using System.Collections;
using UniRx;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIGameSpeedBar : UIBasePanel
    {
        [SerializeField] private Data.DataStorage _dataStorage;
        [SerializeField] private UISliderTabs _sliderTabs;
        private readonly CompositeDisposable _gameSpeedObservers = new CompositeDisposable();
        
        public override void Show()
        {
            _sliderTabs.OnTabChange += OnTabChange;
            // OnTabChange is attached first, so Init's initial OnTabChange call sets the current
            // speed again through SetGameSpeed.
            _sliderTabs.Init(new  System.Collections.Generic.List<BaseDataSO>(_dataStorage.GameSpeedStatuses), GameManager.CurrentSpeedStatus.Value.Item2);
            base.Show();
            StartCoroutine(DelayedSubscribe());
        }

        private IEnumerator DelayedSubscribe()
        {
            yield return new WaitForEndOfFrame();
            GameManager.CurrentSpeedStatus
                .ObserveEveryValueChanged(i => i.Value)
                .Subscribe(status => { _sliderTabs.SetSelectorTo(status.Item2); })
                .AddTo(_gameSpeedObservers).AddTo(this);
        }

        public override void Hide()
        {
            _sliderTabs.OnTabChange -= OnTabChange;
            // Clear disposes the speed subscription but leaves the container usable for the next
            // Show.
            _gameSpeedObservers?.Clear();
            base.Hide();
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            GameManager.SetGameSpeed((GameSpeedStatusType)baseData);
        }
    }
}

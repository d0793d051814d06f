/*
 * Shows the current mission zone's title and a back button that moves the camera to the parent
 * zone with a fade. While enabled it follows the graph data's zone-change event and stores the
 * zone, and a flag ignores back clicks until the switch command completes.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UniRx;
using Tokyo.Command;
using CALLENEX.Quests;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIMissionTitleBar : UIBasePanel
    {
        [SerializeField] private Data.GraphData _graphData;
        [Space]
        [SerializeField] private Localize _titleMissionText;
        [SerializeField] private Button _backButton;

        private LocationData _currentLocation;
        private bool _blockClick;

        private void OnEnable()
        {
            _graphData.OnCurrentMissionZoneChanged += OnCurrentLocationChange;
        }

        private void OnDisable()
        {
            _graphData.OnCurrentMissionZoneChanged -= OnCurrentLocationChange;
        }

        private void OnCurrentLocationChange(LocationData location)
        {
            _currentLocation = location;
            _titleMissionText.Term = location.LocTerm();
            // The back button appears only when the zone has a parent to return to.
            _backButton.gameObject.SetActive(location.ParentLocation != null);
        }

        public void OnBackButtonClick()
        {
            if (_blockClick)
            {
                return;
            }
            
            // Cleared only in the command's complete handler, so clicks during the fade are
            // ignored.
            _blockClick = true;
            // The quest system hears of the back click before the camera switch starts.
            ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.BackToMasterClick, null);
            var command = new SwitchToMissionZoneWithFadeCommand(ServiceLocator.Current.Get<CameraManager>(), _currentLocation.ParentLocation);
            command.AddCompleteHandler(_ =>
            {
               _blockClick = false;
            });
            command.Execute();
        }
    }
}

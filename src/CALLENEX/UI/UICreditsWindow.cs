using CALLENEX.Data;
using Tokyo;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UICreditsWindow : UIBaseWindow
    {
        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            // Only requests Pause if play is not already paused.
            if (GameManager.CurrentSpeedStatus.Value.Item2 != DataManager.GameSpeedStatuses.Pause)
            {
                GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
            }
            base.Open(uiManager, windowParams, windowEvents);
            // Raised after base.Open, so listeners see an already opened window.
            OnWindowOpened?.Invoke();
        }

        /// <summary>
        /// Pause toggles: with the game paused, disabling the window resumes the speed kept from
        /// before the pause.
        /// </summary>
        private void OnDisable()
        {
            GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
        }
    }
}

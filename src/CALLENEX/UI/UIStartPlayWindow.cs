/*
 * A start window with a play button and a data-sharing toggle. Its panel animates in on open and
 * out on close. Opening first hides the animation at once, so every show starts from the hidden
 * state. OnWindowOpened is raised only after the show animation ends. Clicking play stores the
 * toggle's state in IsAlertAccepted and asks the UI manager to close the window.
 */
using Tokyo;
using Tokyo.Command;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIStartPlayWindow : UIBaseWindow
    {
        [SerializeField] private Button _playButton;
        [SerializeField] private Toggle _sharingDataToggle;
        [SerializeField] private UIAnimation _anim;

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _anim.Hide(true);
            base.Open(uiManager, windowParams, windowEvents);
            _anim.Show(isImmediately: false, (_) =>
            {
                OnWindowOpened?.Invoke();
            });
        }

        public override void Close()
        {
            // base.Close runs only after the hide animation finishes, so the window stays visible
            // while it animates out.
            _anim.Hide(isImmediately: false, ((_) => base.Close()));
        }

        private void OnEnable()
        {
            _playButton.onClick.AddListener(OnButtonClick);
        }

        private void OnDisable()
        {
            // This undoes the AddListener in OnEnable, so each enable leaves exactly one click
            // handler.
            _playButton.onClick.RemoveAllListeners();
        }

        private void OnButtonClick()
        {
            IsAlertAccepted = _sharingDataToggle.isOn;
            _uiManager.CloseWindow(WindowType.StartPlay);
        }
    }
}

/*
 * Opens a window as a command: it subscribes to the window's opened delegate, opens it with the
 * given params and events, plays the open sound and records it as the UI manager's current window.
 * The command completes only when the window raises OnWindowOpened.
 */
using CALLENEX.Audio;
using Tokyo.Command;

namespace CALLENEX.UI
{
    public class UIOpenWindowCommand : BaseCommand
    {
        private readonly UIManager _uiManager;
        private readonly AudioManager _audioManager;
        private readonly UIBaseWindow _window;
        private readonly UIBaseWindowParams _windowParams;
        private readonly UIWindowEvents _windowEvents;

        public UIOpenWindowCommand(UIBaseWindow window, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _uiManager = ServiceLocator.Current.Get<UIManager>();
            _audioManager = ServiceLocator.Current.Get<AudioManager>();
            _window = window;
            _windowParams = windowParams;
            _windowEvents = windowEvents;
        }

        protected override void ExecInternal()
        {
            // Subscribed before Open so an opened signal raised during Open is caught.
            _window.OnWindowOpened += OnWindowOpened;
            _window.Open(_uiManager, _windowParams, _windowEvents);
            
            _audioManager.Play(SFXType.UI_WindowOpen);
            _uiManager.SetCurrentWindow(_window);
        }

        private void OnWindowOpened()
        {
            // Detached on the first signal so later openings of the same window don't complete
            // this command again.
            _window.OnWindowOpened -= OnWindowOpened;
            NotifyComplete();
        }
    }
}

/*
 * Closes a window as a command, completing once the window reports it closed, then unlocking graph
 * changes and clearing the manager's current window.
 */
using Tokyo.Command;

namespace CALLENEX.UI
{
    public class UICloseWindowCommand : BaseCommand
    {
        private readonly UIManager _uiManager;
        private readonly UIBaseWindow _window;

        public UICloseWindowCommand(UIBaseWindow window)
        {
            _uiManager = ServiceLocator.Current.Get<UIManager>();
            _window = window;
        }

        protected override void ExecInternal()
        {
            // A window that forbids closing stays open, but the command still completes so callers
            // waiting on it continue.
            if (_window.IsDisabledClosing)
            {
                NotifyComplete();
                return;
            }
            
            // Subscribed before Close, since Close raises OnWindowClosed synchronously.
            _window.OnWindowClosed += OnWindowClosed;
            _window.Close();
        }

        private void OnWindowClosed()
        {
            _window.OnWindowClosed -= OnWindowClosed;
            GraphManager.LockChanges(false);
            _uiManager.SetCurrentWindow(null);
            NotifyComplete();
        }
    }
}

/*
 * Holds optional callbacks that a window forwards its opened, closed and alert results to; each
 * constructor sets at most one, and calling an unset one does nothing.
 */
using System;

namespace CALLENEX.UI
{
    public class UIWindowEvents
    {
        private Action _onWindowOpened;
        private Action _onWindowClosed;
        private Action<bool> _onAlertAccepted;
        
        public void OnWindowOpened() => _onWindowOpened?.Invoke();
        public void OnWindowClosed() => _onWindowClosed?.Invoke();
        public void OnAlertAccepted(bool isAccepted) => _onAlertAccepted?.Invoke(isAccepted);
        public UIWindowEvents() { }
        
        public UIWindowEvents(Action onWindowClosed)
        {
            _onWindowClosed = onWindowClosed;
        }

        /// <summary>
        /// Receives the alert result that UIBaseWindow.Close passes on.
        /// </summary>
        public UIWindowEvents(Action<bool> onAlertAccepted)
        {
            _onAlertAccepted = onAlertAccepted;
        }
    }
}

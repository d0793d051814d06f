/*
 * Opens and closes a window by switching its GameObject and linking a caller's event object to its
 * own delegates. Open stores the manager and events and subscribes them before activating. Close
 * deactivates, raises the closed and alert delegates, then unsubscribes, so the caller's handlers
 * run for this close.
 */
using System;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIBaseWindow : MonoBehaviour
    {
        
        protected UIManager _uiManager;
        public Action OnWindowOpened;
        public Action OnWindowClosed;
        public Action<bool> OnAlertAccepted;
        private UIWindowEvents _windowEvents;
        /// <summary>
        /// Passed to OnAlertAccepted on every Close; subclasses set it, and it stays false
        /// otherwise.
        /// </summary>
        protected bool IsAlertAccepted;
        /// <summary>
        /// When true, UICloseWindowCommand skips Close and completes at once.
        /// </summary>
        public bool IsDisabledClosing { get; protected set; }

        public virtual void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _uiManager = uiManager;
            _windowEvents = windowEvents;
            
            SubscribeToWindowEvents();

            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
            OnWindowClosed?.Invoke();
            OnAlertAccepted?.Invoke(IsAlertAccepted);
            // Unsubscribed after the invokes so the caller still hears this close; the next Open
            // subscribes afresh.
            UnsubscribeToWindowEvents();
        }
        
        private void SubscribeToWindowEvents()
        {
            // A window opened without events skips the wiring.
            if (_windowEvents == null)
            {
                return;
            }

            OnWindowOpened += _windowEvents.OnWindowOpened;
            OnWindowClosed += _windowEvents.OnWindowClosed;
            OnAlertAccepted += _windowEvents.OnAlertAccepted;
        }

        private void UnsubscribeToWindowEvents()
        {
            if (_windowEvents == null)
            {
                return;
            }

            OnWindowOpened -= _windowEvents.OnWindowOpened;
            OnWindowClosed -= _windowEvents.OnWindowClosed;
            OnAlertAccepted -= _windowEvents.OnAlertAccepted;
        }
    }
}

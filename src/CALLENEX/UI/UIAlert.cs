using DG.Tweening;
using System;
using Tokyo;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIAlert : MonoBehaviour
    {
        private Action<bool> _isAccept;

        public void Show(Action<bool> isAccept)
        {
            // Only the latest callback is kept, so a second Show before any answer replaces the
            // first caller's callback.
            _isAccept = isAccept;
            gameObject.SetActive(true);
        }

        public void OnAcceptClick()
        {
            // The window is hidden before the callback runs, so the callback may call Show again.
            gameObject.SetActive(false);
            _isAccept?.Invoke(true);
        }

        public void OnDeclineClick()
        {
            gameObject.SetActive(false);
            _isAccept?.Invoke(false);
        }
    }
}

/*
 * A yes/no prompt: Show stores the callback and activates the object, and each button hides it
 * before reporting true or false.
 */
using DG.Tweening;
using System;
using Tokyo;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIAlert : MonoBehaviour
    {
        private Action<bool> _onAnswered;

        public void Show(Action<bool> onAnswered)
        {
            _onAnswered = onAnswered;
            gameObject.SetActive(true);
        }

        public void OnAcceptClick()
        {
            // The object is hidden before the callback runs, so a callback that calls Show again
            // leaves it active.
            gameObject.SetActive(false);
            _onAnswered?.Invoke(true);
        }

        public void OnDeclineClick()
        {
            gameObject.SetActive(false);
            _onAnswered?.Invoke(false);
        }
    }
}

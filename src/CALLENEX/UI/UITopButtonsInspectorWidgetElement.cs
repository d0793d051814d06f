/*
 * One top inspector button: it shows the handler's term and calls its click method.
 */
using UnityEngine;

namespace CALLENEX.UI
{
    public class UITopButtonsInspectorWidgetElement : MonoBehaviour
    {
        [SerializeField] UIButton _button = null;

        public void Init(UIConstructionInspectorButtonHandler buttonHandler)
        {
            if (buttonHandler.IsToggle)
            {
                return;
            }
            _button.SetTerm(buttonHandler.Term);
            _button.onClick.AddListener(buttonHandler.OnInspectorButtonClick);
        }
        
        void OnDisable()
        {
            // Removing all listeners keeps a reused button from calling old handlers.
            _button.onClick.RemoveAllListeners();
        }
    }
}

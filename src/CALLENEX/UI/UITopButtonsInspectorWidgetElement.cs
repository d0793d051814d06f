using UnityEngine;

namespace CALLENEX.UI
{
    public class UITopButtonsInspectorWidgetElement : MonoBehaviour
    {
        [SerializeField] UIButton _button = null;

        public void Init(UIConstructionInspectorButtonHandler objectToggleHandler)
        {
            // Toggles have their own widget, so a toggle handler leaves this button unbound.
            if (objectToggleHandler.IsToggle)
            {
                return;
            }
            _button.SetTerm(objectToggleHandler.Term);
            _button.onClick.AddListener(objectToggleHandler.OnInspectorButtonClick);
        }
        
        void OnDisable()
        {
            // All listeners are removed so a reused element never calls an earlier handler.
            _button.onClick.RemoveAllListeners();
        }
    }
}

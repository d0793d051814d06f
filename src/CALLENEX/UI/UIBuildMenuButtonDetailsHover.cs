/*
 * Relays pointer hover to the build menu: entering shows the details of the construction given to
 * Init, and leaving hides them. Init must run before any pointer event and can be called again to
 * change the construction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CALLENEX.UI
{
    public class UIBuildMenuButtonDetailsHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private UIBuildMenu _uiBuildMenu;
        private ConstructionData _construction;

        public void Init(UIBuildMenu uiBuildMenu, ConstructionData construction)
        {
            _uiBuildMenu = uiBuildMenu;
            _construction = construction;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _uiBuildMenu.ShowDetails(_construction);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _uiBuildMenu.HideDetails();
        }
    }
}

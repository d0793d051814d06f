/*
 * Inspector widget that builds one top button per non-toggle button handler of the construction;
 * without any it returns before base.Init.
 */
using UnityEngine;

namespace CALLENEX.UI
{
    public class UITopButtonsInspectorWidget : UIBaseInspectorWidget
    {
        [SerializeField] Transform _buttonsContainer = null;


        public override void Init(BaseConstruction baseConstruction)
        {
            if (baseConstruction.InspectorButtonHandlers.Count == 0)
            {
                return;
            }

            // Toggle handlers are left to the toggles widget, which takes the opposite filter.
            var buttonsList = baseConstruction.InspectorButtonHandlers.FindAll(i => !i.IsToggle);
            
            if (buttonsList.Count == 0)
            {
                return;
            }
            
            CollectionInstantiate.Update(_buttonsContainer, buttonsList, 
                                            (UIConstructionInspectorButtonHandler model, UITopButtonsInspectorWidgetElement view) => view.Init(model));

            base.Init(baseConstruction);
        }
    }
}

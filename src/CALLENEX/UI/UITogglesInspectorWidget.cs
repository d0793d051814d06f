/*
 * Inspector widget that builds one toggle element per toggle-type button handler of the
 * construction; with no such handlers it returns before base.Init.
 */
using UnityEngine;

namespace CALLENEX.UI
{
    public class UITogglesInspectorWidget : UIBaseInspectorWidget
    {
        [SerializeField] Transform _togglesContainer = null;


        public override void Init(BaseConstruction baseConstruction)
        {
            if (baseConstruction.InspectorButtonHandlers.Count == 0)
            {
                return;
            }

            var togglesList = baseConstruction.InspectorButtonHandlers.FindAll(i => i.IsToggle);
            
            if (togglesList.Count == 0)
            {
                return;
            }
            
            // Non-toggle handlers are left to the top buttons widget, which uses the opposite
            // filter.
            CollectionInstantiate.Update(_togglesContainer, togglesList, 
                                            (UIConstructionInspectorButtonHandler model, UITogglesInspectorWidgetElement view) => view.Init(model));

            base.Init(baseConstruction);
        }
    }
}

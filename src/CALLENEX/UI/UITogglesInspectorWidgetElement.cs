/*
 * Two-tab on/off switch for one toggle handler: the label shows the handler's term and the initial
 * tab follows its ToggleState.
 */
using System.Collections.Generic;
using I2.Loc;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UITogglesInspectorWidgetElement : MonoBehaviour
    {
        [SerializeField] Localize _label = null;
        [SerializeField] UISliderTabs _sliderTabs = null;
        [SerializeField] BaseDataSO _onTerm = null;
        [SerializeField] BaseDataSO _offTerm = null;

        UIConstructionInspectorButtonHandler _objectToggleHandler;

        public void Init(UIConstructionInspectorButtonHandler objectToggleHandler)
        {
            _objectToggleHandler = objectToggleHandler;
            _label.TermSuffix = ":"; //Since there is no universal locTerm for all languages for this purpose
            _label.Term = objectToggleHandler.Term;

            var state = objectToggleHandler.ToggleState ? _onTerm : _offTerm;
            _sliderTabs.Init(new List<BaseDataSO> { _onTerm, _offTerm }, state, null);
            // Subscribed after Init, so any tab change Init itself raises does not call the
            // handler.
            _sliderTabs.OnTabChange += OnTabChange;
        }

        void OnTabChange(BaseDataSO obj)
        {
            // Any tab change flips the handler whatever tab was chosen, since with two tabs every
            // change is a flip.
            _objectToggleHandler.OnInspectorButtonClick();
        }

        void OnDisable()
        {
            _sliderTabs.OnTabChange -= OnTabChange;
        }
    }
}

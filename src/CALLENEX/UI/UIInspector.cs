/*
 * Inspector window for one construction. Open takes the construction from UIInspectorWindowParams,
 * resets the animation and every widget, and sets the title. It wires the demolish button only for
 * non-gameplay nodes and initialises each widget. It then opens the base window and plays the show
 * animation, raising OnWindowOpened when that finishes. Close plays the hide animation first; only
 * when it completes are widgets told the inspector closed, demolish listeners removed and the base
 * window closed. Listeners added in Open are removed only there, so each Open needs a completed
 * Close to avoid stacking demolish handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIInspector : UIBaseWindow
    {
        [SerializeField] private I2.Loc.Localize _titleLocalize;
        [SerializeField] private Button _demolishButton;
        [Header("Widgets")]
        [SerializeField] private List<UIBaseInspectorWidget> _widgets = new List<UIBaseInspectorWidget>();
        [Space]
        [SerializeField] private UIAnimation _anim;

        private BaseConstruction _baseConstruction;
        
        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            // Parameters of any other type give null here, and the next line throws a
            // NullReferenceException.
            var inspectorWindowParams = windowParams as UIInspectorWindowParams;
            _baseConstruction = inspectorWindowParams.BaseConstruction;
            
            _anim.Hide(true, null);
            HideAllWidgets();
            
            _titleLocalize.Term = _baseConstruction.Config.LocTerm();
            if (!_baseConstruction.Config.IsGameplayNode)
            {
                _demolishButton.onClick.AddListener(()=> { OnDemolishClick(inspectorWindowParams.BaseConstruction); });   
            }
            // Gameplay nodes get neither a listener nor a visible demolish button.
            _demolishButton.gameObject.SetActive(!_baseConstruction.Config.IsGameplayNode);
     
            foreach (var widget in _widgets)
            {
                widget.Init(inspectorWindowParams.BaseConstruction);
            }
            
            base.Open(uiManager, windowParams, windowEvents);
            _anim.Show(false, (_)=> OnWindowOpened?.Invoke(), false);
        }
        
        public override void Close()
        {
            _anim.Hide(false, (_) => 
            {
                OnCloseComplete();
                base.Close();
            });
        }

        private void OnCloseComplete()
        {
            OnInspectorCloseAllWidgets();
            _demolishButton.onClick.RemoveAllListeners();
        }

        private void HideAllWidgets()
        {
            foreach (var widget in _widgets)
            {
                widget.HideWidget();
            }
        }
        
        private void OnInspectorCloseAllWidgets()
        {
            foreach (var widget in _widgets)
            {
                widget.OnInspectorClose();
            }
        }
        
        private void OnDemolishClick(BaseConstruction construction)
        {
            construction.Demolish();
            // Closing runs Close, which removes the demolish listener after the hide animation.
            _uiManager.CloseWindow(WindowType.Inspector);
        }
    }
}

/*
 * Holds one inspector button's label term and toggle flag and state, and forwards each click to a
 * callback that receives the handler itself.
 */
using System;

public class UIConstructionInspectorButtonHandler
{
    public Action<UIConstructionInspectorButtonHandler> OnButtonClick;
    public Action OnVisualNeedUpdate;
    
    public bool IsToggle { get; private set; }
    public bool ToggleState { get; set; }

    public string Term;

    public UIConstructionInspectorButtonHandler(string term, bool isToggle, bool toggleState = false,
        Action<UIConstructionInspectorButtonHandler> onButtonClick = null)
    {
        Term = term;
        IsToggle = isToggle;
        ToggleState = toggleState;
        OnButtonClick = onButtonClick;

        OnVisualNeedUpdate?.Invoke();
    }

    /// <summary>
    /// The callback runs before OnVisualNeedUpdate, so a view redraws with whatever ToggleState the
    /// callback set.
    /// </summary>
    public void OnInspectorButtonClick()
    {
        OnButtonClick?.Invoke(this);
        OnVisualNeedUpdate?.Invoke();
    }
}

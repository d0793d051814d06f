/*
 * Base for construction inspector widgets: Init shows the widget's GameObject and OnInspectorClose
 * hides it, so subclasses must call the base versions to keep visibility in step.
 */
using UnityEngine;

public class UIBaseInspectorWidget : MonoBehaviour
{
    [field: SerializeField] public UIInspectorWidgetType WidgetType { get; private set; }

    public virtual void Init(BaseConstruction baseConstruction)
    {
        ShowWidget();
    }

    protected void ShowWidget()
    {
        gameObject.SetActive(true);
    }

    public void HideWidget()
    {
        gameObject.SetActive(false);
    }

    public virtual void OnInspectorClose()
    {
        HideWidget();
    }
}

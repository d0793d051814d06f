/*
 * Window parameters that carry the construction an inspector window should show.
 */
using CALLENEX.UI;

public class UIInspectorWindowParams : UIBaseWindowParams
{
    public readonly BaseConstruction BaseConstruction;

    public UIInspectorWindowParams(BaseConstruction baseConstruction)
    {
        BaseConstruction = baseConstruction;
    }
}

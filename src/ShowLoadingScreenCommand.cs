/*
 * Shows or hides the loading screen per the flag given at construction and completes at once;
 * ShowLoadingScreenWithFadeCommand places it between fades.
 */
using Tokyo.Command;
using Tokyo.Fader;
using UnityEngine;

public class ShowLoadingScreenCommand : BaseCommand
{
    private readonly bool _isShow;
    private readonly UIManager _uiManager;

    public ShowLoadingScreenCommand(UIManager uiManager, bool isShow)
    {
        _uiManager = uiManager;
        _isShow = isShow;
    }

    protected override void ExecInternal()
    {
        _uiManager.ShowLoadingScreen(_isShow);
        NotifyComplete();
    }
}

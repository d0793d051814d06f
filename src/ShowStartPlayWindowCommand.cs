/*
 * Asks for data-sharing consent once. If the analytics flag already exists it completes at once.
 * Otherwise it opens the StartPlay window with exclusive UI input and completes only when the
 * player answers.
 */
using CALLENEX.UI;
using Tokyo.Command;

public class ShowStartPlayWindowCommand : BaseCommand
{
    private UIManager _uiManager;
    
    protected override void ExecInternal()
    {
        if (EnvConfig.HasPP(EnvConfig.ENABLE_ANALYTICS_PP))
        {
            NotifyComplete();
            return;
        }

        InputManager.GrantUIExclusiveInput(true);
        _uiManager = ServiceLocator.Current.Get<UIManager>();
        _uiManager.OpenWindow(WindowType.StartPlay, null, new UIWindowEvents(OnAlertAccepted));
    }

    private void OnAlertAccepted(bool isAccepted)
    {
        // Accepting stores 0 and declining stores 1; InitAnalyticsManagersCommand starts analytics
        // only on 0. The flag is then set, so later runs skip the window.
        DataManager.Settings.SharingData.Value = isAccepted ? 0 : 1;
        EnvConfig.SetPPBool(EnvConfig.ENABLE_ANALYTICS_PP, true);
        InputManager.GrantUIExclusiveInput(false);
        NotifyComplete();
    }
}

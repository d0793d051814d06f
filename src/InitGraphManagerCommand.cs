/*
 * Initialises the GraphManager singleton synchronously with the UI, achievements and analytics
 * services given at construction, then completes. DisposeGraphManagerCommand performs the matching
 * teardown.
 */
using CALLENEX.Services;
using Tokyo.Command;

public class InitGraphManagerCommand : BaseCommand
{
    private readonly UIManager _uiManager;
    private readonly AchievementsManager _achievementsManager;
    private readonly AnalyticsManager _analyticsManager;

    public InitGraphManagerCommand(UIManager uiManager, AchievementsManager achievementsManager, AnalyticsManager analyticsManager)
    {
        _uiManager = uiManager;
        _achievementsManager = achievementsManager;
        _analyticsManager = analyticsManager;
    }

    protected override void ExecInternal()
    {
        GraphManager.Instance().Init(_uiManager, _achievementsManager, _analyticsManager);
        NotifyComplete();
    }
}

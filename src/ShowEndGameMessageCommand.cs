/*
 * Passes the step config to ShowEndGameMessage with a flag that is true only when a config was
 * given, then completes at once. EndGameCommand's closing step supplies null.
 */
using Tokyo.Command;

public class ShowEndGameMessageCommand : BaseCommand
{
    private readonly UIManager _uiManager;
    private readonly EndGameMessageStepData _config;


    public ShowEndGameMessageCommand(EndGameMessageStepData config = null)
    {
        _uiManager = ServiceLocator.Current.Get<UIManager>();
        _config = config;
    }

    protected override void ExecInternal()
    {
        _uiManager.ShowEndGameMessage(_config != null, _config);
        NotifyComplete();
    }
}

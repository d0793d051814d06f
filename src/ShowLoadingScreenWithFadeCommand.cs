/*
 * Swaps the loading screen behind the fader. It fades a background-coloured fader in over 0.25 s,
 * toggles the loading screen while the view is covered, then fades back out over 0.25 s before
 * completing.
 */
using Tokyo.Command;
using Tokyo.Fader;

public class ShowLoadingScreenWithFadeCommand : BaseCommand
{
    private readonly UIManager _uiManager;
    private readonly bool _isShow;

    public ShowLoadingScreenWithFadeCommand(UIManager uiManager, bool isShow)
    {
        _uiManager = uiManager;
        _isShow = isShow;
    }

    protected override void ExecInternal()
    {
        var queueCommand = new QueueCommand();

        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(0f, 1f, 0.25f){FaderColor = ColorHelper.GridBackgroundColor}));
        // Toggling between the two fades keeps the switch itself out of sight.
        queueCommand.Add(new ShowLoadingScreenCommand(_uiManager, _isShow));
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(1f, 0f, 0.25f){FaderColor = ColorHelper.GridBackgroundColor}));

        queueCommand.AddCompleteHandler(_ =>
        {
            NotifyComplete();
        });

        queueCommand.Execute();
    }
}

/*
 * Shows the publisher or developer logo screen for about 3.5 s. The screen is activated at once
 * and revealed by fading the background-coloured fader from 1 to 0 over 0.5 s. It is held for 2.5
 * s, covered again, then deactivated before completion. The fader ends at full opacity, so the
 * following command starts from a covered view.
 */
using Tokyo.Command;
using Tokyo.Fader;

public class ShowLogoScreenCommand : BaseCommand
{
    private readonly UIManager _uiManager;
    private readonly bool _isPublisher;

    public ShowLogoScreenCommand(UIManager uiManager, bool isPublisher)
    {
        _uiManager = uiManager;
        _isPublisher = isPublisher;
    }

    protected override void ExecInternal()
    {
        SetActiveScreen(true);
        
        var queueCommand = new QueueCommand();

        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(1f, 0f, 0.5f){FaderColor = ColorHelper.GridBackgroundColor}));
        queueCommand.Add(new DelayCommand(2.5f));
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(0f, 1f, 0.5f){FaderColor = ColorHelper.GridBackgroundColor}));

        queueCommand.AddCompleteHandler(_ =>
        {
            // The screen is deactivated only after the closing fade, while the fader still covers
            // it.
            SetActiveScreen(false);
            NotifyComplete();
        });
        
        queueCommand.Execute();
    }

    /// <summary>
    /// The flag from construction picks the screen, and the same flag is used to show and later
    /// hide it.
    /// </summary>
    private void SetActiveScreen(bool isShow)
    {
        if (_isPublisher)
        {
            _uiManager.ShowPublisherLogoScreen(isShow);
        }
        else
        {
            _uiManager.ShowDeveloperLogoScreen(isShow);
        }
    }
}

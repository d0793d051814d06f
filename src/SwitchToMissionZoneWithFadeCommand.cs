/*
 * Wraps SwitchToMissionZoneCommand in a 0.5 s fade out and back in. It closes the current window
 * and blocks input and graph changes for the whole sequence, releasing both when the queue
 * completes. The UI stays visible, unlike in EndGameCommand.
 */
using Tokyo.Command;
using Tokyo.Fader;

public class SwitchToMissionZoneWithFadeCommand : BaseCommand
{
    private readonly LocationData _targetLocation;
    private readonly CameraManager _cameraManager;
    private readonly UIManager _uiManager;

    public SwitchToMissionZoneWithFadeCommand(CameraManager cameraManager, LocationData location)
    {
        _targetLocation = location;
        _cameraManager = cameraManager;
        _uiManager = ServiceLocator.Current.Get<UIManager>();
    }

    protected override void ExecInternal()
    {
        InputManager.BlockInput(true);
        GraphManager.LockChanges(true);
        _uiManager.CloseCurrentWindow();

        var queueCommand = new QueueCommand();

        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(0f, 1f, 0.5f)));
        // The switch runs while the screen is fully faded, so the camera jump is not seen.
        queueCommand.Add(new SwitchToMissionZoneCommand(_cameraManager, _targetLocation));
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(1f, 0f, 0.5f)));

        queueCommand.AddCompleteHandler(_ =>
        {
            InputManager.BlockInput(false);
            GraphManager.LockChanges(false);
            NotifyComplete();
        });

        queueCommand.Execute();
    }
}

/*
 * Plays the end-game sequence with input, graph changes and all UI blocked. It queues one step per
 * configured message, then a final step back at the current location, and restores input, graph
 * and UI when the whole queue finishes. Each step fades out over 0.5 s, switches the camera to the
 * step's location and shows its message. It then either pans the camera while fading back in, or
 * only fades in.
 */
using System.Collections.Generic;
using Tokyo.Command;
using Tokyo.Fader;
using UnityEngine;

public class EndGameCommand : BaseCommand
{
    private readonly List<EndGameMessageStepData> _steps;
    private readonly CameraManager _cameraManager;
    private readonly UIManager _uiManager;
    private readonly LocationData _currentLocation;

    /// <summary>
    /// Data and services are captured here, so the final step returns to the location that was
    /// current when the command was created, not when it ran.
    /// </summary>
    public EndGameCommand()
    {
        _steps = DataManager.DataStorage.EndGameMessageSteps;
        _cameraManager = ServiceLocator.Current.Get<CameraManager>();
        _uiManager = ServiceLocator.Current.Get<UIManager>();
        _currentLocation = DataManager.GraphData.CurrentLocation;
    }

    protected override void ExecInternal()
    {
        var queueCommand = new QueueCommand();

        InputManager.BlockInput(true);
        GraphManager.LockChanges(true);
        _uiManager.ShowAllUI(false);

        foreach (var step in _steps)
        {
            queueCommand.Add(CreateStep(step));
        }

        // The data-less step targets the captured location, and ShowEndGameMessageCommand receives
        // null for it.
        queueCommand.Add(CreateStep());

        queueCommand.AddCompleteHandler(_ =>
        {
            InputManager.BlockInput(false);
            GraphManager.LockChanges(false);
            _uiManager.ShowAllUI(true);
            NotifyComplete();
        });

        queueCommand.Execute();
    }

    /// <summary>
    /// A null step stands for the closing step; its duration of 0 is never used because only the
    /// non-null branch pans.
    /// </summary>
    private QueueCommand CreateStep(EndGameMessageStepData step = null)
    {
        var parallelCommand = new ParallelCommand();
        var queueCommand = new QueueCommand();
        var duration = step != null ? step.Duration : 0;
        var location = step != null ? step.Location : _currentLocation;

        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(0f, 1f, 0.5f)));
        queueCommand.Add(new SwitchToMissionZoneCommand(_cameraManager, location));
        queueCommand.Add(new ShowEndGameMessageCommand(step));

        // The pan and the fade-in run in parallel, so the camera movement is visible as the screen
        // reappears.
        if (step != null)
        {
            parallelCommand.Add(new LerpCameraCommand(step.FromPosition, step.ToPosition, duration));
            parallelCommand.Add(new TokyoFadeCommand(new FadeConfig(1f, 0f, 0.5f)));
            queueCommand.Add(parallelCommand);
        }
        else
        {
            queueCommand.Add(new TokyoFadeCommand(new FadeConfig(1f, 0f, 0.5f)));
        }

        return queueCommand;
    }
}

/*
 * Prepares IntroCommand: it places the camera at a fixed point and sets its size to the first key
 * of IntroSizeCurve, so the intro starts without a jump. It also hides the UI and locks graph
 * changes.
 */
using Tokyo.Command;
using UnityEngine;

public class PreIntroCommand : BaseCommand
{
    private readonly CameraManager _cameraManager;
    private readonly UIManager _uiManager;

    public PreIntroCommand(CameraManager cameraManager, UIManager uiManager)
    {
        _cameraManager = cameraManager;
        _uiManager = uiManager;
    }

    protected override void ExecInternal()
    {
        _cameraManager.SetCameraPosition(new Vector2(-125f, -9f));
        // Indexing key 0 requires the curve to have at least one key.
        _cameraManager.UnclampedSetOrthographicSize(_cameraManager.IntroSizeCurve[0].value);
        _uiManager.ShowAllUI(false);
        GraphManager.LockChanges(true);
        NotifyComplete();
    }
}

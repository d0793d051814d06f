/*
 * Runs the fresh-start camera intro. Over 4 seconds it eases the virtual camera from its current
 * position to the master location's start position while driving the size along IntroSizeCurve.
 * Afterwards it shows the UI and unlocks graph changes, undoing what PreIntroCommand set up.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class IntroCommand : BaseCommand
{
    private readonly CameraManager _cameraManager;
    private readonly UIManager _uiManager;

    public IntroCommand(CameraManager cameraManager, UIManager uiManager)
    {
        _cameraManager = cameraManager;
        _uiManager = uiManager;
    }

    protected override void ExecInternal()
    {
        var tokyoLerp = new Tokyo.TokyoLerp(0f, 1f, 4f);
        var fromPos = _cameraManager.VirtualCameraPosition;
        var toPos = DataManager.GetConfig<LocationData>("location.master").StartCameraPosition;

        tokyoLerp.OnLerpUpdate += l =>
        {
            // The raw progress is eased once and used for both position and size, so zoom and
            // movement stay in step.
            var easedProgress = TokyoEasings.Ease(l.Progress, EaseType.EaseOutQuart);
            _cameraManager.SetCameraPosition(Vector3.Lerp(fromPos, toPos, easedProgress));
            // The unclamped setter lets the curve go outside 16–32 during the intro.
            _cameraManager.UnclampedSetOrthographicSize(_cameraManager.IntroSizeCurve.Evaluate(easedProgress));
        };
        tokyoLerp.OnLerpEnd += _ =>
        {
            OnIntroComplete();
        };
    }

    private void OnIntroComplete()
    {
        _uiManager.ShowAllUI(true);
        GraphManager.LockChanges(false);
        NotifyComplete();
    }
}

/*
 * Pans the virtual camera between two 2D points over the given duration with an ease-out-quart
 * curve, ignoring time scale, and completes when the lerp ends.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class LerpCameraCommand: BaseCommand
{
    private readonly Vector2 _fromPosition;
    private readonly Vector2 _toPosition;
    private readonly float _duration;
    private readonly CameraManager _cameraManager;

    public LerpCameraCommand(Vector2 fromPosition, Vector2 toPosition, float duration)
    {
        _fromPosition = fromPosition;
        _toPosition = toPosition;
        _duration = duration;
        _cameraManager = ServiceLocator.Current.Get<CameraManager>();
    }

    protected override void ExecInternal()
    {
        var tokyoLerp = new Tokyo.TokyoLerp(_duration, isIgnoreTimescale: true);
        
        tokyoLerp.OnLerpUpdate += l =>
        {
            var easedProgress = TokyoEasings.Ease(l.Progress, EaseType.EaseOutQuart);
            
            // The Vector2 endpoints become Vector3 with z 0, which VirtualCameraPosition resets to
            // -10. SetCameraPosition may blend the result toward the confined position.
            _cameraManager.SetCameraPosition(Vector3.Lerp(_fromPosition, _toPosition, easedProgress));
        };
        
        tokyoLerp.OnLerpEnd += _ =>
        {
            NotifyComplete();
        };
    }
}

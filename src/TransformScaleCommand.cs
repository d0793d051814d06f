/*
 * Tweens a Transform's local scale from its value at execution to a target over the given time
 * with an easing. It completes when the lerp ends and stops the lerp if terminated.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class TransformScaleCommand : BaseCommand
{
    private readonly Transform _target;
    private readonly Vector3 _endValue;
    private readonly float _time;

    private Tokyo.TokyoLerp _lerp;
    private Vector3 _startScale;

    private readonly EaseType _easeType;
    private readonly bool _isIgnoreTimescale;

    public TransformScaleCommand(Transform target, Vector3 endValue, float time, EaseType easeType = EaseType.Linear, bool isIgnoreTimescale = false)
    {
        _target = target;
        _endValue = endValue;
        _time = time;
        _easeType = easeType;
        _isIgnoreTimescale = isIgnoreTimescale;
    }

    protected override void ExecInternal()
    {
        _startScale = _target.localScale;

        _lerp = new Tokyo.TokyoLerp(_time, _easeType, isIgnoreTimescale: _isIgnoreTimescale);
        // Scale is interpolated by the lerp's value, e.g. from (1,1,1) to (2,2,2) at 0.5 gives
        // (1.5,1.5,1.5).
        _lerp.OnLerpUpdate += lrp => _target.localScale = Vector3.Lerp(_startScale, _endValue, lrp.Value);
        _lerp.OnLerpEnd += _ => NotifyComplete();
    }

    protected override void TerminateInternal()
    {
        // The null check covers termination before execution created the lerp.
        _lerp?.Stop();
        base.TerminateInternal();
    }
}

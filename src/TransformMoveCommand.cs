/*
 * Tweens a Transform's position to a target in local or world space over the given time with an
 * easing, and completes when the lerp ends. Start positions are read at execution rather than at
 * construction, so the move begins from wherever the object is when the command runs. Terminating
 * stops the lerp.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class TransformMoveCommand : BaseCommand
{
    private readonly Transform _target;
    private readonly Vector3 _endValue;
    private readonly bool _isLocal;
    private readonly float _time;
    private readonly EaseType _easeType;
    private readonly bool _isIgnoreTimescale;

    private Tokyo.TokyoLerp _lerp;
    private Vector3 _startLocalPosition;
    private Vector3 _startWorldPosition;

    public TransformMoveCommand(Transform target, Vector3 endValue, bool isLocal, float time, EaseType easeType = EaseType.Linear, bool isIgnoreTimescale = false)
    {
        _target = target;
        _endValue = endValue;
        _isLocal = isLocal;
        _time = time;
        _easeType = easeType;
        _isIgnoreTimescale = isIgnoreTimescale;
    }

    protected override void ExecInternal()
    {
        // Both start positions are captured, but only the one matching _isLocal is used.
        _startLocalPosition = _target.localPosition;
        _startWorldPosition = _target.position;

        _lerp = new Tokyo.TokyoLerp(_time, _easeType, isIgnoreTimescale: _isIgnoreTimescale);
        _lerp.OnLerpUpdate += lrp =>
        {
            if (_isLocal)
            {
                // lrp.Value is the interpolation factor, e.g. start (0,0,0), end (10,0,0) and
                // Value 0.5 give (5,0,0).
                _target.localPosition = Vector3.Lerp(_startLocalPosition, _endValue, lrp.Value);
            }
            else
            {
                _target.position = Vector3.Lerp(_startWorldPosition, _endValue, lrp.Value);
            }
        };
        _lerp.OnLerpEnd += _ => NotifyComplete();
    }

    protected override void TerminateInternal()
    {
        // The null check covers termination before ExecInternal has created the lerp; stopping it
        // keeps the target from moving any further.
        _lerp?.Stop();
        base.TerminateInternal();
    }
}

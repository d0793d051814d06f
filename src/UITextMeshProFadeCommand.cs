/*
 * Fades a TextMeshPro object's alpha from its value at execution to a target over the given time
 * with an easing. It completes when the lerp ends and stops it if terminated.
 */
using TMPro;
using Tokyo.Command;
using Tokyo.Math;

public class UITextMeshProFadeCommand : BaseCommand
{
    private readonly TextMeshPro _target;
    private readonly float _endValue;
    private readonly float _time;
    
    private readonly EaseType _easeType;
    private readonly bool _isIgnoreTimescale;

    private Tokyo.TokyoLerp _lerp;
    private float _startValue;

    public UITextMeshProFadeCommand(TextMeshPro target, float endValue, float time, EaseType easeType = EaseType.Linear, bool isIgnoreTimescale = false)
    {
        _target = target;
        _endValue = endValue;
        _time = time;
        _easeType = easeType;
        _isIgnoreTimescale = isIgnoreTimescale;
    }

    protected override void ExecInternal()
    {
        // The start is read at execution, so an alpha already at 0.4 fading to 1 runs only from
        // 0.4 to 1.
        _startValue = _target.alpha;

        // Start and end are given to the lerp itself, and its Value is written straight to alpha
        // rather than used as a factor.
        _lerp = new Tokyo.TokyoLerp(_startValue, _endValue, _time, _easeType, isIgnoreTimescale: _isIgnoreTimescale);
        _lerp.OnLerpUpdate += lrp => _target.alpha = lrp.Value;
        _lerp.OnLerpEnd += _ => NotifyComplete();
    }

    protected override void TerminateInternal()
    {
        // The null check covers termination before execution; stopping leaves alpha at its last
        // written value.
        _lerp?.Stop();
        base.TerminateInternal();
    }
}

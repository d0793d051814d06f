/*
 * Command that scales a RectTransform uniformly in x and y between two values over a set time,
 * keeping z at 1. Executing it starts an eased lerp whose value becomes the scale on each update,
 * and the command completes when the lerp ends.
 */
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class ScaleRectCommand : BaseCommand
{
    private readonly RectTransform _rect;
    private readonly EaseType      _ease;
    private readonly float         _fromScale;
    private readonly float         _time;
    private readonly float         _toScale;

    public ScaleRectCommand(RectTransform rect, float fromScale, float toScale, float time, EaseType easeType = EaseType.Linear)
    {
        _rect      = rect;
        _fromScale = fromScale;
        _toScale   = toScale;
        _time      = time;
        _ease      = easeType;
    }

    protected override void ExecInternal()
    {
        var lerp = new TokyoLerp(_fromScale, _toScale, _time, _ease);
        lerp.OnLerpUpdate += (lrp) => { _rect.localScale = new Vector3(lrp.Value, lrp.Value, 1f); };
        lerp.OnLerpEnd    += _ => { NotifyComplete(); };
    }
}

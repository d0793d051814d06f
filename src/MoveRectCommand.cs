/*
 * Command that slides a RectTransform's anchored position from one point to another over a set
 * time. Executing it starts an eased lerp from 0 to 1. On each lerp update, that value
 * interpolates the two positions, and the command completes when the lerp ends.
 */
using DG.Tweening;
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class MoveRectCommand : BaseCommand
{
    private readonly RectTransform _rect;
    private readonly EaseType      _ease;
    private readonly Vector2       _fromAP;
    private readonly float         _time;
    private readonly Vector2       _toAP;

    public MoveRectCommand(RectTransform rect, Vector2 fromAP, Vector2 toAP, float time, EaseType easeType = EaseType.Linear)
    {
        _rect   = rect;
        _fromAP = fromAP;
        _toAP   = toAP;
        _time   = time;
        _ease   = easeType;
    }

    protected override void ExecInternal()
    {
        var lerp = new TokyoLerp(0.0f, 1f, _time, _ease);
        lerp.OnLerpUpdate += (lrp) => { _rect.anchoredPosition = Vector2.Lerp(_fromAP, _toAP, lrp.Value); };
        lerp.OnLerpEnd    += _ => { NotifyComplete(); };
    }
}

/*
 * Command that fades a RectTransform by moving a CanvasGroup's alpha between two values over a set
 * time. Executing it finds the CanvasGroup, adding one if there is none, and writes each eased
 * lerp value straight into alpha. The command completes when the lerp ends.
 */
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class OpacityRectCommand : BaseCommand
{
    private readonly RectTransform _rect;
    private readonly EaseType      _ease;
    private readonly float         _from;
    private readonly float         _time;
    private readonly float         _to;

    public OpacityRectCommand(RectTransform rect, float from, float to, float time, EaseType easeType = EaseType.Linear)
    {
        _rect = rect;
        _from = from;
        _to   = to;
        _time = time;
        _ease = easeType;
    }

    protected override void ExecInternal()
    {
        var canvasGroup = _rect.GetComponent<CanvasGroup>();
        if (canvasGroup == null) canvasGroup = _rect.gameObject.AddComponent<CanvasGroup>();

        var lerp = new TokyoLerp(_from, _to, _time, _ease);
        lerp.OnLerpUpdate += (lrp) => { canvasGroup.alpha = lrp.Value; };
        lerp.OnLerpEnd    += _ => { NotifyComplete(); };
    }
}

// Stand-in for DOTween's Tween/Tweener and settings (library, rebuilt): a timed, eased move of a value towards its end.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        OutExpo
    }

    public abstract class Tween
    {
        internal Ease EaseType = Ease.OutQuad;
        internal bool IsIndependentUpdate;

        // Advances by one frame; returns false once the tween is over (finished or its target destroyed).
        internal abstract bool Step();

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly Func<Vector3> _getter;
        private readonly Action<Vector3> _setter;
        private readonly Vector3 _endValue;
        private readonly float _duration;
        private Vector3 _startValue;
        private float _elapsed;
        private bool _started;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            _target = target;
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
            DOTweenRunner.Add(this);
        }

        internal override bool Step()
        {
            if (_target == null) return false;
            if (!_started)
            {
                _startValue = _getter();
                _started = true;
            }

            _elapsed += IsIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            var t = _duration <= 0f ? 1f : Math.Min(1f, _elapsed / _duration);
            _setter(_startValue + (_endValue - _startValue) * Evaluate(EaseType, t));
            return t < 1f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.EaseType = ease;
            return tween;
        }

        // true: runs on unscaled time, so it keeps going while the game is paused.
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.IsIndependentUpdate = isIndependentUpdate;
            return tween;
        }
    }
}

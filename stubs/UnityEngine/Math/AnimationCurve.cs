// Stand-in for UnityEngine's AnimationCurve and Keyframe (engine, not rebuilt): a curve evaluated by linear interpolation between keys.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float _time;
        [SerializeField] private float _value;

        public Keyframe(float time, float value)
        {
            _time = time;
            _value = value;
        }

        public float time
        {
            get => _time;
            set => _time = value;
        }

        public float value
        {
            get => _value;
            set => _value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] _keys;

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys.OrderBy(k => k.time).ToArray();
        }

        public Keyframe this[int index] => _keys[index];

        // Before the first key and after the last one the curve holds the end value.
        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            for (var i = 1; i < _keys.Length; i++)
            {
                if (time > _keys[i].time) continue;
                var a = _keys[i - 1];
                var b = _keys[i];
                return Mathf.Lerp(a.value, b.value, Mathf.InverseLerp(a.time, b.time, time));
            }
            return _keys[_keys.Length - 1].value;
        }
    }
}

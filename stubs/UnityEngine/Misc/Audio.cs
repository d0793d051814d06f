// Stand-in for UnityEngine's AudioSource, AudioClip and UnityEngine.Audio's AudioMixer (engine, not rebuilt): playback state timed by real (unscaled) time, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _pitch = 1f;
        [System.NonSerialized] private bool _isStarted;
        [System.NonSerialized] private float _startTime;

        public AudioClip clip
        {
            get => _clip;
            set => _clip = value;
        }

        public float pitch
        {
            get => _pitch;
            set => _pitch = value;
        }

        // Audio ignores the time scale; pitch changes the playback speed, so a clip at pitch 2 ends in half its length.
        public bool isPlaying =>
            _isStarted && _clip != null && isActiveAndEnabled &&
            (Time.unscaledTime - _startTime) * Mathf.Abs(_pitch) < _clip.length;

        public void Play()
        {
            _isStarted = true;
            _startTime = Time.unscaledTime;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}

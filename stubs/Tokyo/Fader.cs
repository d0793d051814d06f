// Stand-in for the Tokyo framework's full-screen fader (outside library, rebuilt): a fade command over one screen cover.
using Tokyo.Command;
using UnityEngine;

namespace Tokyo.Fader
{
    public class FadeConfig
    {
        internal readonly float From;
        internal readonly float To;
        internal readonly float Duration;

        public Color FaderColor = Color.black;

        public FadeConfig(float from, float to, float duration)
        {
            From = from;
            To = to;
            Duration = duration;
        }
    }

    // Takes the cover to the config's colour and lerps its alpha from..to over the duration in unscaled time.
    public class TokyoFadeCommand : BaseCommand
    {
        private readonly FadeConfig _config;
        private TokyoLerp _lerp;

        public TokyoFadeCommand(FadeConfig config)
        {
            _config = config;
        }

        protected override void ExecInternal()
        {
            TokyoFader.Set(_config.FaderColor, _config.From);
            _lerp = new TokyoLerp(_config.From, _config.To, _config.Duration, isIgnoreTimescale: true);
            _lerp.OnLerpUpdate += lerp => TokyoFader.Set(_config.FaderColor, lerp.Value);
            _lerp.OnLerpEnd += _ => NotifyComplete();
        }

        protected override void TerminateInternal()
        {
            _lerp?.Stop();
        }
    }

    // The screen cover: one hidden DontDestroyOnLoad object holding the colour and alpha; there is nothing to draw it.
    public class TokyoFader : MonoBehaviour
    {
        private static TokyoFader _instance;

        private Color _color = Color.black;
        private float _alpha;

        public static float Alpha => _instance == null ? 0f : _instance._alpha;
        public static Color FaderColor => _instance == null ? Color.black : _instance._color;

        internal static void Set(Color color, float alpha)
        {
            if (_instance == null)
            {
                var faderObject = new GameObject("[TokyoFader]");
                DontDestroyOnLoad(faderObject);
                _instance = faderObject.AddComponent<TokyoFader>();
            }

            _instance._color = color;
            _instance._alpha = alpha;
        }
    }
}

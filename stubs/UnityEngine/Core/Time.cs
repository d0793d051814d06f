// Stand-in for UnityEngine's Time (engine, not rebuilt): frame times advanced by the frame loop, with timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        internal static double _unscaledTime;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time => (float)_time;

        public static float unscaledTime => (float)_unscaledTime;

        // Counted from the frames the loop was given, so that runs are repeatable.
        public static float realtimeSinceStartup => (float)_unscaledTime;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance(float unscaledDelta)
        {
            unscaledDeltaTime = unscaledDelta;
            deltaTime = unscaledDelta * timeScale;
            _time += deltaTime;
            _unscaledTime += unscaledDelta;
            frameCount++;
        }

        internal static void Reset()
        {
            _time = 0;
            _unscaledTime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}

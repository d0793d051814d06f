// Stand-in for UnityEngine.Video's VideoPlayer (engine, not rebuilt): play state and the prepare event, no picture.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;

        [field: System.NonSerialized] public bool isPlaying { get; private set; }

        // Nothing to load here, so preparing completes at once.
        public void Prepare() => prepareCompleted?.Invoke(this);

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}

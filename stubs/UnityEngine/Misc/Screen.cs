// Stand-in for UnityEngine's Screen, Resolution, FullScreenMode, QualitySettings and ScreenCapture (engine, not rebuilt): display state the host sets.
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has MaximizedWindow = 2, which this stub leaves out.
    /// </summary>
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        Windowed = 3
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        private static Resolution[] _resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 }
        };

        /// <summary>
        /// Starts at a fixed 1920 by 1080 and changes only through SetResolution, not with the real
        /// window as in Unity.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        // What the display offers; the setter is the stand-in's entry for the host.
        public static Resolution[] resolutions
        {
            get => (Resolution[])_resolutions.Clone();
            set => _resolutions = (Resolution[])value.Clone();
        }

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = !value ? FullScreenMode.Windowed
                : fullScreenMode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : fullScreenMode;
        }

        /// <summary>
        /// The new size applies at once here, whereas Unity applies a resolution switch only when
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class ScreenCapture
    {
        // Nothing is rendered here, so the screenshot is an empty placeholder file.
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(filename, new byte[0]);
    }
}

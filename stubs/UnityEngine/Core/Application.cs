// Stand-in for UnityEngine's Application (engine, not rebuilt): version and data path set by the host, quit and opened URLs recorded.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent-data");

        // Unity reads these from the project settings; the host sets them.
        public static string version { get; set; } = "0.1";

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set => _persistentDataPath = value;
        }

        // Every URL the game asked to open, oldest first.
        public static readonly List<string> OpenedURLs = new List<string>();

        public static bool isPlaying => true;

        public static bool isFocused { get; set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
}

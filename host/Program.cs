// The start: plays Unity's part for the game's scripts (project settings, the scenes, the frame loop, input).
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public const float FRAME_TIME = 1f / 60f;
        public const string VERSION = "0.9.315";

        public static int Main(string[] args)
        {
            string dataPath = args.Length == 2 && args[0] == "--data"
                ? args[1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-host");
            Start(dataPath);
            var input = new ConsoleInput();
            while (!EngineLoop.QuitRequested)
            {
                input.Deliver();
                EngineLoop.Step(FRAME_TIME);
                Thread.Sleep((int)(FRAME_TIME * 1000));
            }
            return 0;
        }

        /// <summary>
        /// What Unity does when the player starts: project settings, the build's scenes, the first scene loaded.
        /// </summary>
        public static void Start(string persistentDataPath)
        {
            Application.version = VERSION;
            Application.persistentDataPath = persistentDataPath;
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            AssetLoader.LoadAll();
            SceneManager.RegisterScene("_root", RootScene.Build);
            SceneManager.RegisterScene("game", GameScene.Build);
            SceneManager.LoadScene("_root");
        }
    }
}

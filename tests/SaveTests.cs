/*
 * Checks saving and loading through the quick-save actions and the pause menu: a reload restoring
 * state, an old-version save being backed up, a broken file falling back, resetting progress,
 * exiting, and the demo end window. MoveStorage drags level1's storage off its default
 * Vector3.zero position, so each test can tell from that position whether a save or a fresh level1
 * was loaded. PauseMenuClick opens the pause menu with UIEscDown and clicks one of its private
 * buttons. ButtonIn finds a button by its own name or its parent's name, including inactive ones.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALLENEX.Data;
using CALLENEX.UI;
using Host;
using Tokyo;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        private static string SavePath => Path.Combine(GameRun.DataPath, "quicksave.sav");
        private static UIManager UI => ServiceLocator.Current.Get<UIManager>();
        private static BaseNode Storage => DataManager.GraphData.GetNodeByEntityID("storage_1");
        private static int Wood => DataManager.GraphData.GlobalStuffStorage["location.master"][DataManager.GetConfig<StuffType>("stuff.wood")];

        /// <summary>
        /// Drags level1's storage up by its pointer handlers, as the EventSystem delivers them; returns where it lands.
        /// </summary>
        private static Vector3 MoveStorage()
        {
            var storage = Storage;
            // The mouse device is moved to each position as well, not only given it in the event
            // data.
            Mouse.current.SetPosition(new Vector2(960, 540));
            storage.OnPointerDown(HostInput.Pointer(new Vector2(960, 540)));
            Mouse.current.SetPosition(new Vector2(960, 700));
            storage.OnDrag(HostInput.Pointer(new Vector2(960, 700)));
            storage.OnPointerUp(HostInput.Pointer(new Vector2(960, 700)));
            // Ten frames pass before the check that the storage left the origin.
            GameRun.Frames(10);
            Assert.NotEqual(Vector3.zero, storage.transform.position);
            return storage.transform.position;
        }

        private static void PauseMenuClick(string button)
        {
            HostInput.Action("UIEscDown");
            // Thirty frames are allowed for the pause menu to open before its button is clicked.
            GameRun.Frames(30);
            HostInput.Click(SceneKit.Get<Button>(UI.GetWindowByType(WindowType.PauseMenu), button));
        }

        private static Button ButtonIn(Component root, string name) =>
            root.GetComponentsInChildren<Button>(true).First(i => i.name == name || i.transform.parent.name == name);

        [Fact]
        public void QuickSaveAndQuickLoadKeepTheGame()
        {
            GameRun.StartPlaying();
            var moved = MoveStorage();
            HostInput.Action("QuickSave");

            // After the save the storage is demolished through the inspector, its cost refunded.
            var storage = Storage;
            storage.OnPointerDown(HostInput.Pointer(Vector2.zero));
            storage.OnPointerUp(HostInput.Pointer(Vector2.zero));
            GameRun.Frames(30);
            HostInput.Click(SceneKit.Get<Button>(UI.GetWindowByType(WindowType.Inspector), "_demolishButton"));
            GameRun.Frames(10);
            // Demolishing refunds the storage's cost, bringing wood up to 35.
            Assert.Equal(35, Wood);

            // The old GraphManager is kept so the test can check that the reload destroys it.
            var graphManager = GraphManager.Instance();
            HostInput.Action("QuickLoad");
            // The reload blocks input: this save is refused, else it would keep the demolished state.
            HostInput.Action("QuickSave");
            GameRun.Seconds(0.4f);
            var loadingScreen = SceneKit.Get<GameObject>(UI, "_loadingScreen");
            // The loading screen is showing 0.4 seconds into the reload.
            Assert.True(loadingScreen.activeSelf);
            GameRun.Seconds(2f);

            // Unity's == treats destroyed objects as null, so both old references read as null
            // once the scene is rebuilt.
            Assert.True(graphManager == null && storage == null);
            Assert.NotNull(MBSingleton<GraphManager>.Instance());
            Assert.Equal(moved, Storage.transform.position);
            // Wood is back at 30, so the refund was undone along with the demolition.
            Assert.Equal(30, Wood);
            Assert.False(loadingScreen.activeSelf);
            Assert.False(InputManager.IsBlocked);
        }

        [Fact]
        public void StartsBackUpTheSaveAndFallBackToLevel1()
        {
            GameRun.StartPlaying();
            MoveStorage();
            PauseMenuClick("_quickSaveButton");
            Assert.False(UI.HasOpenedWindow);
            // The save's version is rewritten to an older one, which the next start backs up and
            // does not load.
            var oldSave = File.ReadAllText(SavePath).Replace($"\"Version\": \"{Program.VERSION}\"", "\"Version\": \"0.9.300\"");
            File.WriteAllText(SavePath, oldSave);

            GameRun.StartPlaying(GameRun.DataPath);
            // The backup folder holds exactly one file, with the rewritten text.
            Assert.Equal(oldSave, File.ReadAllText(Directory.GetFiles(Path.Combine(GameRun.DataPath, "_backup")).Single()));
            // The storage at the origin shows that level1 was loaded rather than the old save.
            Assert.Equal(Vector3.zero, Storage.transform.position);

            MoveStorage();
            File.WriteAllText(SavePath, "{ broken");
            var errors = new List<string>();
            // Logged errors are collected so the failed read can be found.
            Debug.ErrorLogged += errors.Add;
            PauseMenuClick("_quickLoadButton");
            GameRun.Seconds(2f);
            Assert.Contains(errors, i => i.StartsWith("Failed to read"));
            // The unreadable save falls back to level1, and input is unblocked again.
            Assert.Equal(Vector3.zero, Storage.transform.position);
            Assert.False(InputManager.IsBlocked);
        }

        [Fact]
        public void ResetProgressAsksThenDeletesTheSaveAndReloads()
        {
            GameRun.StartPlaying();
            MoveStorage();
            HostInput.Action("QuickSave");
            PauseMenuClick("_optionsButton");
            GameRun.Frames(30);
            var settings = UI.GetWindowByType(WindowType.SettingsMenu);
            // The reset-progress button is on the settings window's Tab_1.
            HostInput.Click(ButtonIn(settings, "Tab_1"));
            var alert = SceneKit.Get<UIAlert>(UI, "_alert");

            HostInput.Click(ButtonIn(settings, "term.settings.resetprogress"));
            Assert.True(alert.gameObject.activeSelf);
            // Declining closes the alert and keeps both the save and the settings window.
            HostInput.Click(ButtonIn(alert, "DeclineButton"));
            GameRun.Seconds(2f);
            Assert.False(alert.gameObject.activeSelf);
            Assert.True(File.Exists(SavePath));
            Assert.True(UI.IsOpenedWindow(WindowType.SettingsMenu));

            var graphManager = GraphManager.Instance();
            HostInput.Click(ButtonIn(settings, "term.settings.resetprogress"));
            // Accepting deletes the save and reloads level1 with no window open.
            HostInput.Click(ButtonIn(alert, "AcceptButton"));
            GameRun.Seconds(2f);
            Assert.False(File.Exists(SavePath));
            Assert.True(graphManager == null);
            Assert.Equal(Vector3.zero, Storage.transform.position);
            Assert.False(UI.HasOpenedWindow);
            Assert.False(InputManager.IsBlocked);
        }

        [Fact]
        public void ExitSavesAndQuits()
        {
            GameRun.StartPlaying();
            PauseMenuClick("_exitButton");

            // Exiting writes the save before the quit is requested.
            Assert.True(File.Exists(SavePath));
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void DemoBuildShowsTheDemoEndWindowBeforeQuitting()
        {
            // The content is switched to the demo before the first frames, so the exit path opens
            // the demo end window.
            GameRun.StartPlaying(beforeFrames: () => SceneKit.Set(AssetLoader.Get("DataStorage"), "AvailableContent", AssetLoader.Get("content.demo")));
            PauseMenuClick("_exitButton");
            GameRun.Frames(30);
            var window = UI.GetWindowByType(WindowType.DemoEndWindow);
            Assert.True(UI.IsOpenedWindow(WindowType.DemoEndWindow));
            Assert.True(SceneKit.Get<VideoPlayer>(window, "_videoPlayer").isPlaying);
            HostInput.Click(ButtonIn(window, "SteamButton"));
            HostInput.Click(ButtonIn(window, "DiscordButton"));
            // Each of the two link buttons opens its address, and they are recorded in click
            // order.
            Assert.Equal(new[] { "steam://store/STEAM_APP_ID", "https://chat.example/invite" }, Application.OpenedURLs);

            // Escape does not close this window.
            HostInput.Action("UIEscDown");
            GameRun.Seconds(3f);
            Assert.True(UI.IsOpenedWindow(WindowType.DemoEndWindow));
            // Three seconds in, the delay slider is part way along.
            Assert.InRange(SceneKit.Get<Slider>(window, "_delaySlider").value, 0.3f, 0.7f);

            GameRun.Seconds(5f);
            var quit = SceneKit.Get<Button>(window, "_quitButton");
            // After the delay, the quit button appears, but nothing quits until it is clicked.
            Assert.True(quit.gameObject.activeSelf);
            Assert.False(EngineLoop.QuitRequested);
            HostInput.Click(quit);
            GameRun.Frames(30);
            Assert.True(EngineLoop.QuitRequested);
        }
    }
}

/*
 * Boot tests cover two paths. A fresh start runs until the start window is shown, then the player
 * clicks Play, and six seconds later the finished boot state is checked. A start with the store
 * unpaid must request a quit before the game scene is ever loaded.
 */
using CALLENEX.Data;
using CALLENEX.UI;
using Host;
using Tokyo.Fader;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshStartRunsTheBootQueue()
        {
            // By 900 frames the StartPlay window is open and holds UI-exclusive input until Play
            // is clicked.
            GameRun.Start(frames: 900);

            var uiManager = ServiceLocator.Current.Get<UIManager>();
            Assert.True(uiManager.IsOpenedWindow(WindowType.StartPlay));
            Assert.True(InputManager.IsUIExclusiveGranted);

            var startPlay = uiManager.GetWindowByType<UIStartPlayWindow>(WindowType.StartPlay);
            HostInput.Click(SceneKit.Get<Button>(startPlay, "_playButton"));
            // After six seconds the level is ready. Input is free, no window is open, the camera
            // sits at the origin, the master location has 30 wood, and the fader is fully
            // transparent.
            GameRun.Seconds(6f);

            Assert.False(InputManager.IsBlocked);
            Assert.False(InputManager.IsUIExclusiveGranted);
            Assert.False(uiManager.HasOpenedWindow);
            Assert.NotNull(GraphManager.Instance());
            Assert.NotNull(ServiceLocator.Current.Get<CALLENEX.Quests.QuestManager>());
            Assert.True(uiManager.IsShownRootUI);
            Assert.Equal(Vector2.zero, (Vector2)ServiceLocator.Current.Get<CameraManager>().VirtualCameraPosition);
            Assert.Equal("location.master", DataManager.GraphData.CurrentLocation.ID);
            Assert.Equal(30, DataManager.GraphData.GlobalStuffStorage["location.master"][DataManager.GetConfig<StuffType>("stuff.wood")]);
            Assert.Equal(0f, TokyoFader.Alpha);
        }

        [Fact]
        public void StartWithTheStoreUnpaidQuitsAtTheCheck()
        {
            GameRun.Start(frames: 10, storeOwned: false);

            Assert.True(EngineLoop.QuitRequested);
            // GetSceneByName returns an invalid scene when "game" was never loaded, which shows
            // the boot stopped before the level.
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("game").IsValid());
        }
    }
}

/*
 * Checks the first-start consent window from end to end. GameRun and HostInput drive the game, and
 * the test checks that the toggle's answer is saved in the settings. It also checks that
 * GameAnalytics, Unity Services and the Backtrace client start only when the player agreed. A
 * second start on the same data path must not show the window again and must leave the services as
 * the answer set them. Turning sharing off later in the settings menu opts both analytics services
 * out.
 */
using Backtrace.Unity;
using CALLENEX.UI;
using GameAnalyticsSDK;
using Host;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ConsentTests
    {
        /// <summary>
        /// Runs twice. With true the sharing toggle is clicked before play; with false it is left
        /// as the window shows it.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheAnswerIsKeptAndAnalyticsStartOnlyWithConsent(bool consent)
        {
            // 900 frames let the boot queue reach the consent window, which then waits on the
            // player.
            GameRun.Start(frames: 900);
            var window = ServiceLocator.Current.Get<UIManager>().GetWindowByType(WindowType.StartPlay);
            if (consent) HostInput.Toggle(SceneKit.Get<Toggle>(window, "_sharingDataToggle"));
            HostInput.Click(SceneKit.Get<Button>(window, "_playButton"));
            // Six seconds cover the intro after play, after which UI no longer holds input
            // exclusively.
            GameRun.Seconds(6f);

            Assert.False(InputManager.IsUIExclusiveGranted);
            // With consent the stored SharingData value is 0, without it 1.
            Assert.Equal(consent ? 0 : 1, DataManager.Settings.SharingData.Value);
            AssertStarted(consent);

            // The answer is kept over a quit (the pause menu's exit) and a new start, which asks no more.
            HostInput.Action("UIEscDown");
            // Thirty frames let the pause menu open before its exit button is looked up and
            // clicked.
            GameRun.Frames(30);
            HostInput.Click(SceneKit.Get<Button>(ServiceLocator.Current.Get<UIManager>().GetWindowByType(WindowType.PauseMenu), "_exitButton"));
            // Exit only requests a quit; GameRun.Frames stops stepping once it is set, and the
            // next Start resets the process.
            Assert.True(EngineLoop.QuitRequested);
            // Passing the same DataPath makes the new start read the saved answer, so the window
            // stays hidden and input is not blocked.
            GameRun.Start(GameRun.DataPath, 900);
            Assert.False(ServiceLocator.Current.Get<UIManager>().GetWindowByType(WindowType.StartPlay).gameObject.activeSelf);
            Assert.False(InputManager.IsBlocked);
            AssertStarted(consent);
        }

        [Fact]
        public void SharingDataTurnedOffInTheSettingsOptsOut()
        {
            GameRun.StartPlaying(shareData: true);
            var menu = SettingsTests.OpenSettings();
            HostInput.Click(SettingsTests.Tabs(menu)[2].GetComponent<Button>());
            HostInput.Click(SettingsTests.Options(menu, "term.settings.sharingdata")[1].GetComponent<Button>());

            Assert.False(GameAnalytics.EventSubmissionEnabled);
            Assert.True(AnalyticsService.Instance.IsOptedOut);
        }

        /// <summary>
        /// All three services must match the answer: every one up with consent, none without.
        /// </summary>
        private static void AssertStarted(bool started)
        {
            Assert.Equal(started, GameAnalytics.Initialized);
            Assert.Equal(started, UnityServices.Initialized);
            Assert.Equal(started, BacktraceClient.Instance != null);
        }
    }
}

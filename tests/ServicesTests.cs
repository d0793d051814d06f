/*
 * End-to-end tests check how store ownership and the player's data-sharing consent control
 * achievements, GameAnalytics, Unity Analytics and Backtrace crash reporting. Each test boots the
 * game through the GameRun and HostInput harness, completes quest.researchmenu by opening the
 * research window, and then reads the events each service recorded. Starting again with
 * GameRun.DataPath boots over the same saved data and prefs, so a test can see what a second boot
 * picks up from the first.
 */
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Services;
using CALLENEX.UI;
using Backtrace.Unity;
using GameAnalyticsSDK;
using Host;
using Steamworks;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ServicesTests
    {
        [Fact]
        public void AnAchievementIsCachedWhileTheStoreIsUnpaidAndReachesItAtTheNextOwnedBoot()
        {
            // With the store unpaid, the run asks to quit at the ownership check. The achievement
            // unlocked afterwards can therefore only be kept under its ID in the prefs cache.
            GameRun.Start(frames: 10, storeOwned: false);
            Assert.True(EngineLoop.QuitRequested);
            ServiceLocator.Current.Get<AchievementsManager>().UnlockAchievements(AssetLoader.Get<AchievementsData>("achievements.researchfirst"));
            Assert.Equal("achievements.researchfirst", PlayerPrefs.GetString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE));
            PlayerPrefs.Save(); // as the quitting player writes its prefs when it shuts down

            // A second boot from the same data path, with the store owned, passes the cached ID to
            // Steam and empties the cache, as the two asserts check.
            GameRun.StartPlaying(GameRun.DataPath);
            Assert.Equal(new[] { "achievements.researchfirst" }, SteamUserStats.Unlocked);
            Assert.Equal("", PlayerPrefs.GetString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE));
        }

        [Fact]
        public void WithConsentQuestEventsReachBothAnalyticsAndCrashReportingStarts()
        {
            GameRun.StartPlaying();
            // share: true restarts with the start quest done and consent given. That is what
            // brings Backtrace up, holding the configuration asset loaded as
            // "BacktraceConfiguration".
            ResearchTests.RestartWithStartQuestDone(share: true);
            Assert.Same(AssetLoader.Get("BacktraceConfiguration"), BacktraceClient.Instance.Configuration);
            HostInput.Action("OpenResearchWindow");
            // Two frames let quest.researchmenu complete and quest.researchstorage start. Both
            // services must record the two events in that order, and Unity Analytics carries the
            // quest ID in its quest_id parameter.
            GameRun.Frames(2);
            Assert.Equal(new[] { (GAProgressionStatus.Complete, "quest.researchmenu"), (GAProgressionStatus.Start, "quest.researchstorage") },
                GameAnalytics.Events);
            Assert.Equal(new[] { "questComplete quest.researchmenu", "questStart quest.researchstorage" },
                AnalyticsService.Instance.Events.Select(e => e.Name + " " + e.Parameters["quest_id"]));
        }

        [Fact]
        public void AQuestEventRightAfterConsentIsNotSentToUnityAnalyticsBeforeItsSetupAnswers()
        {
            GameRun.StartPlaying();
            // Without share, this restart leaves the consent question unanswered in the saved
            // data.
            ResearchTests.RestartWithStartQuestDone();
            GameRun.Start(GameRun.DataPath, 900); // no quit wrote the answer, so this start asks again
            var window = ServiceLocator.Current.Get<UIManager>().GetWindowByType(WindowType.StartPlay);
            // Consent is given on the start window's sharing toggle before Play is clicked. Both
            // controls are private fields read by name.
            HostInput.Toggle(SceneKit.Get<Toggle>(window, "_sharingDataToggle"));
            HostInput.Click(SceneKit.Get<Button>(window, "_playButton"));
            GameRun.Seconds(0.5f); // the window closes and analytics start; Unity's services answer a second later
            HostInput.Action("OpenResearchWindow");
            // One second after the research window opens, GameAnalytics holds both quest events,
            // yet Unity Analytics holds none even though UnityServices reports initialized by
            // then.
            GameRun.Seconds(1f);
            Assert.Equal(new[] { (GAProgressionStatus.Complete, "quest.researchmenu"), (GAProgressionStatus.Start, "quest.researchstorage") },
                GameAnalytics.Events);
            Assert.Empty(AnalyticsService.Instance.Events);
            Assert.True(UnityServices.Initialized);
        }

        [Fact]
        public void WithoutConsentNoAnalyticsOrCrashReporting()
        {
            GameRun.StartPlaying();
            ResearchTests.RestartWithStartQuestDone();
            HostInput.Action("OpenResearchWindow");
            GameRun.Frames(2);
            // The quest still completes without consent. Only the reporting stays off, and
            // Backtrace never gets an instance.
            Assert.True(AssetLoader.Get<QuestDataSO>("quest.researchmenu").IsComplete);
            Assert.Empty(GameAnalytics.Events);
            Assert.Empty(AnalyticsService.Instance.Events);
            Assert.Null(BacktraceClient.Instance);
        }
    }
}

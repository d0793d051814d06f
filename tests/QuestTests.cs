/*
 * Drives the running game through its quest chain and checks the quest panel, the quick save and
 * the unlocks the quests leave. Each test starts a fresh game with GameRun.StartPlaying, builds
 * nodes, links them with the Link and Pin helpers from LinkTests, and advances time with
 * GameRun.Seconds or Frames so that production and quest handling can run. The panel is read
 * through Trackers, whose first entry is the main arc's tracker, and through Counts, which reads
 * each objective's progress text. Several tests quick-save and restart, or rewrite the save
 * through ResearchTests.RestartWithStartQuestDone, to check what survives a reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALLENEX.Graph;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.UI;
using Host;
using Newtonsoft.Json.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.LinkTests;

namespace Tests
{
    public class QuestTests
    {
        [Fact]
        public void BuildingLinkingAndCollectingAsTheQuestsAskCompletesThemInTurnAndUnlocksTheirTier()
        {
            GameRun.StartPlaying();
            // Passing true includes inactive children, so the hint is still found when the later
            // assertion expects it hidden.
            var hint = GraphManager.Instance().GetComponentInChildren<NodeObjective>(true);
            Assert.True(hint.gameObject.activeSelf);
            // The same tracker object is reused for each quest of the main arc, so this one
            // reference later reads quest.sawmill and then quest.endgame.
            var main = Trackers()[0];
            Assert.Equal(new[] { "quest.start", "quest.camera", "quest.social" }, Trackers().Select(i => i.name));
            Assert.Equal("Build a <color=#D398FB><sprite name=\"Construction\" tint=1>Forester</color>, link it to the <color=#D398FB>" +
                "<sprite name=\"Construction\" tint=1>Storage</color> and collect <color=#FF9A81><sprite name=\"Stuff\" tint=1>Wood</color>.",
                SceneKit.Get<I2.Loc.Localize>(main, "_descriptionTextLoc").GetComponent<TextMeshProUGUI>().text);

            var forester = GameRun.Build("construction.forester", new Vector2(-12, 6));
            Link(Pin(forester, PinType.Out), Pin(Storage, PinType.In));
            // Building the forester and linking it finish the first two objectives at once, while
            // the wood objective stays at 0/3 until production delivers wood.
            Assert.Equal(new[] { "1/1", "1/1", "0/3" }, Counts(main));
            // Forty seconds gives enough time for three wood to arrive and for the tracker to move
            // on to the next quest.
            GameRun.Seconds(40f);
            Assert.Equal("quest.sawmill", main.name);
            Assert.Equal(new[] { "0/1", "0/2" }, Counts(main));
            // Completing the start quest adds the island and research-menu quests to the panel,
            // and the camera and social quests stay.
            Assert.Equal(new[] { "quest.sawmill", "quest.camera", "quest.island", "quest.social", "quest.researchmenu" }, Trackers().Select(i => i.name));
            Assert.False(hint.gameObject.activeSelf);
            Assert.Equal(new[] { "achievements.firstquest" }, SteamUserStats.Unlocked);
            // The quick save already names the next quest, so progress has been written without an
            // explicit save action.
            Assert.Contains("quest.sawmill", File.ReadAllText(Path.Combine(GameRun.DataPath, "quicksave.sav")));

            var depot = GameRun.Build("construction.storage", new Vector2(-12, -2));
            var sawmill = GameRun.Build("construction.sawmill", new Vector2(-6, -2));
            Link(Pin(depot, PinType.Out), Pin(sawmill, PinType.In));
            Link(Pin(sawmill, PinType.Out), Pin(Storage, PinType.In));
            // The storage feeds the sawmill and the sawmill feeds level1's storage, and 27 seconds
            // lets this chain finish the sawmill quest.
            GameRun.Seconds(27f);
            Assert.Equal("quest.endgame", main.name); // the demo's last quest is passed over in the full game
            // The tier unlock is checked on the graph data rather than through the UI.
            Assert.Contains(AssetLoader.Get<TierData>("tier.tier2"), DataManager.GraphData.UnlockedTiers);
        }

        [Fact]
        public void CompletingTheEndGameQuestRunsTheCameraStepsAndTheEndMessageWithTheSavedStatistics()
        {
            GameRun.StartPlaying();
            GameRun.Build("construction.storage", new Vector2(-6, -4));
            // The save is rewritten so that the main arc is already on quest.endgame when the game
            // restarts.
            ResearchTests.RestartWithStartQuestDone(save => save["Quests"]["ActiveQuests"].First(q => (string)q["ArcID"] == "questarc.main")["ID"] = "quest.endgame");
            HostInput.Action("OpenResearchWindow");
            GameRun.Frames(2);
            // This test relies on starting research.storage2 from the menu, then closing the menu,
            // to complete quest.endgame within the next ten seconds.
            Ui.GetWindowByType<UIResearchMenu>(WindowType.ResearchMenu).GetComponentsInChildren<UIResearchMenuItem>()
                .First(i => SceneKit.Get<ResearchConfigSO>(i, "_config").ID == "research.storage2").OnPointerDown(HostInput.Pointer(Vector2.zero));
            HostInput.Action("UIEscDown");
            GameRun.Seconds(10f);

            var message = SceneKit.Get<UIEndGameMessage>(Ui, "_endGameMessage");
            var camera = ServiceLocator.Current.Get<CameraManager>();
            var shown = new Dictionary<string, Vector2>();
            // Polls for up to 960 frames. The frame advance sits in the increment clause, so the
            // first check runs before any frame passes.
            for (var i = 0; i < 16 * 60; i++, GameRun.Frames(1))
            {
                // Frames where the message is not showing are skipped. The dictionary is keyed by
                // text, so each message is stored once, with the last camera position seen while
                // it showed.
                if (!message.gameObject.activeSelf) continue;
                // While the sequence runs, the root UI is hidden and input is blocked.
                Assert.True(!Ui.IsShownRootUI && InputManager.IsBlocked);
                shown[message.GetComponent<TextMeshProUGUI>().text] = camera.VirtualCameraPosition;
            }
            // The expected time is rebuilt from the save's SessionSpendTime cast to whole seconds.
            // For example, 3725 formats as 01:02:05.
            var played = TimeSpan.FromSeconds((int)JObject.Parse(File.ReadAllText(Path.Combine(GameRun.DataPath, "quicksave.sav")))["PlayerStatistic"]["SessionSpendTime"]);
            // The statistics match the save: nothing was extracted or linked, and the single
            // storage built before the restart is the one building counted.
            Assert.Equal(new[] { "You made it!", "Resources extracted: <size=48>0</size>", "Links created: <size=48>0</size>", "Buildings built: <size=48>1</size>",
                "Buildings demolished: <size=48>0</size>", $"Playing since <size=48>{DateTime.Now.ToShortDateString()}</size>",
                $"Time played: <size=48>{played:hh\\:mm\\:ss}</size>" }, shown.Keys);
            // Each message's camera position is compared with the configured ToPosition of the
            // end-game steps, in order.
            Assert.Equal(DataManager.DataStorage.EndGameMessageSteps.Select(i => i.ToPosition), shown.Values);
            // Once the sequence ends, the UI and input are restored and the message is hidden.
            Assert.True(Ui.IsShownRootUI && !InputManager.IsBlocked && !message.gameObject.activeSelf);
            Assert.Contains("achievements.endgame", SteamUserStats.Unlocked);
        }

        [Fact]
        public void WoodDeliveredToASawmillIsCollectedAndProgressWithItsStoredEventsSurvivesARestart()
        {
            GameRun.StartPlaying();
            var depot = GameRun.Build("construction.storage", new Vector2(-12, -2));
            var sawmill = GameRun.Build("construction.sawmill", new Vector2(-6, -2));
            Link(Pin(depot, PinType.Out), Pin(sawmill, PinType.In));
            GameRun.Seconds(12f);
            // Wood that reaches the sawmill counts toward the start quest's 3/3, while the
            // forester and link objectives stay at 0/1.
            Assert.Equal(new[] { "0/1", "0/1", "3/3" }, Counts(Trackers()[0]));

            HostInput.Action("QuickSave");
            // The game restarts from the quick save, and the objective counts are restored from
            // it.
            GameRun.StartPlaying(GameRun.DataPath);
            Assert.Equal(new[] { "0/1", "0/1", "3/3" }, Counts(Trackers()[0]));
            var forester = GameRun.Build("construction.forester", new Vector2(-12, 6));
            Link(Pin(forester, PinType.Out), Pin(Storage, PinType.In));
            // One second is enough because the wood objective was already full before the restart,
            // so building and linking the forester completes quest.start.
            GameRun.Seconds(1f);
            Assert.Equal("quest.sawmill", Trackers()[0].name);
            Assert.Equal(new[] { "1/1", "0/2" }, Counts(Trackers()[0])); // the sawmill built before the restart
        }

        [Fact]
        public void QuestsCompletingInOnePassAreHandledOnceAndTheNextQuestWaitsForTheTrackerToHide()
        {
            GameRun.StartPlaying();
            var depot = GameRun.Build("construction.storage", new Vector2(-12, -2));
            var sawmill = GameRun.Build("construction.sawmill", new Vector2(-6, -2));
            Link(Pin(depot, PinType.Out), Pin(sawmill, PinType.In));
            Link(Pin(sawmill, PinType.Out), Pin(Storage, PinType.In));
            GameRun.Seconds(20f); // planks stored for the sawmill quest, more than its start spends
            var forester = GameRun.Build("construction.forester", new Vector2(-12, 6));
            Link(Pin(forester, PinType.Out), Pin(Storage, PinType.In));
            var main = Trackers()[0];
            Assert.Equal("quest.start", main.name); // hides before the sawmill quest is shown

            // One pass completes the research menu's quest and the sawmill quest (a stored plank behind); the first one's
            // follow-up starts a nested pass that hands the sawmill quest on before the outer pass reaches it.
            HostInput.Action("OpenResearchWindow");
            // One second after the menu opens, the main tracker is already on quest.endgame, so
            // the sawmill quest was handed on within the same pass.
            GameRun.Seconds(1f);
            Assert.Equal("quest.endgame", main.name);
            HostInput.Action("QuickSave");
            // The saved active list holds each remaining quest once; quest.start, quest.sawmill
            // and quest.researchmenu are gone from it.
            Assert.Equal(new[] { "quest.camera", "quest.social", "quest.island", "quest.researchstorage", "quest.endgame" },
                JObject.Parse(File.ReadAllText(Path.Combine(GameRun.DataPath, "quicksave.sav")))["Quests"]["ActiveQuests"].Select(i => (string)i["ID"]));
        }

        [Fact]
        public void ASaveWithoutAnEntryForAnObjectiveLoadsItFromZeroAndStoredEventsCompleteItAtLoad()
        {
            GameRun.StartPlaying();
            ResearchTests.RestartWithStartQuestDone(save =>
            {
                // Only objective 0 is written, with amount 1, so objective 1 has no entry and must
                // load from zero.
                save["Quests"]["ActiveQuests"].First(q => (string)q["ID"] == "quest.sawmill")["Objectives"] = new JArray(new JObject { ["ID"] = 0, ["Amount"] = 1 });
                var plank = new JObject { ["EventType"] = 1, ["EventID"] = new JArray("stuff.planks"), ["LocationID"] = "location.master" };
                // Two plank events are stored. DeepClone makes the second entry its own object
                // rather than the same token added twice.
                save["Quests"]["CollectedEvents"] = new JArray(plank, plank.DeepClone());
            });
            Assert.False(InputManager.IsBlocked);
            // The quest completes while the save loads, before any frame is advanced, and the arc
            // has moved to quest.endgame.
            Assert.True(DataManager.GetConfig<QuestDataSO>("quest.sawmill").IsComplete);
            Assert.Equal("quest.endgame", Trackers()[0].name);
        }

        private static UIManager Ui => ServiceLocator.Current.Get<UIManager>();

        private static UIQuestPanelQuest[] Trackers() => Ui.GetPanelByType(PanelType.QuestPanel).GetComponentsInChildren<UIQuestPanelQuest>();

        /// <summary>
        /// Reads each objective's private _count text, in child order, through SceneKit.Get.
        /// </summary>
        private static IEnumerable<string> Counts(UIQuestPanelQuest tracker) =>
            tracker.GetComponentsInChildren<UIQuestPanelQuestObjective>().Select(i => SceneKit.Get<TextMeshProUGUI>(i, "_count").text);

        /// <summary>
        /// This is level1's starting storage, looked up by its entity ID.
        /// </summary>
        private static BaseNode Storage => DataManager.GraphData.GetNodeByEntityID("storage_1");
    }
}

/*
 * Tests links between node pins, made by dragging from one pin onto another through pointer events
 * sent directly. The tests check that goods travel along links into the master stock, that links
 * breaking the rules are refused, and that a link end can be moved or dropped. They also cover the
 * storage limit, upkeep within storage radii, research gating of water links, and sound texts.
 * Most tests start from BuildSawmillWithDepot, and Stock reads the location.master counts, so
 * costs, deliveries and refunds show as changes in them.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Audio;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.SoundText;
using CALLENEX.UI;
using Dreamteck.Splines;
using Host;
using Tokyo.Command;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class LinkTests
    {
        [Fact]
        public void LinkedSawmillTurnsStorageWoodIntoPlanksThatArriveInTheStock()
        {
            GameRun.StartPlaying();
            var sawmill = BuildSawmillWithDepot();
            // Linking the sawmill's Out pin to storage_1's In pin sends its planks into the master
            // stock.
            Link(Pin(sawmill, PinType.Out), Pin(Storage, PinType.In));

            // The link statistic counts both links now in place.
            Assert.Equal("2", ServiceLocator.Current.Get<PlayerStatisticManager>().GetAsText("term.endgame.message.03"));
            Assert.Equal(18, Stock("stuff.wood")); // 30, less both buildings, one on its way
            // After 6.5 seconds the sawmill works normally, its upkeep having taken one fish from
            // the 10 the game starts with.
            GameRun.Seconds(6.5f);
            Assert.Equal(ProductionStatusType.Normal, sawmill.Construction.ProductionStatus);
            Assert.Equal(9, Stock("stuff.fish")); // upkeep from the storages in radius
            GameRun.Seconds(10f);
            // By 16.5 seconds the planks reach 11. The resources panel shows wood, planks and fish
            // against the 75 limit.
            Assert.Equal(11, Stock("stuff.planks"));
            var panel = ServiceLocator.Current.Get<UIManager>().GetPanelByType(PanelType.ResourcesPanel);
            Assert.Equal(new[] { "13/75", "11/75", "9/75" }, panel.GetComponentsInChildren<UIStuffRow>()
                .Select(i => SceneKit.Get<TMPro.TextMeshProUGUI>(i, "_stuffCountText").text));
        }

        [Fact]
        public void MovingAWorkingSawmillStopsItsRecipeUntilItIsDropped()
        {
            GameRun.StartPlaying();
            var sawmill = BuildSawmillWithDepot();
            GameRun.Seconds(6.5f);
            // Mid-recipe the production lerp is still running.
            Assert.False(SceneKit.Get<Tokyo.TokyoLerp>(sawmill.Construction, "_productionLerp").IsEnded);

            var camera = ServiceLocator.Current.Get<CameraManager>().MainCamera;
            Vector2 from = camera.WorldToScreenPoint(sawmill.Center), to = camera.WorldToScreenPoint(sawmill.Center + Vector2.down);
            HostInput.MoveMouse(from);
            // Pointer down and a drag with no release hold the sawmill, and a second later its
            // recipe lerp has ended. The release restarts it within two frames.
            sawmill.OnPointerDown(HostInput.Pointer(from));
            HostInput.MoveMouse(to);
            sawmill.OnDrag(HostInput.Pointer(to));
            GameRun.Seconds(1f);
            Assert.True(SceneKit.Get<Tokyo.TokyoLerp>(sawmill.Construction, "_productionLerp").IsEnded);

            sawmill.OnPointerUp(HostInput.Pointer(to));
            GameRun.Frames(2);
            Assert.False(SceneKit.Get<Tokyo.TokyoLerp>(sawmill.Construction, "_productionLerp").IsEnded);
        }

        [Fact]
        public void LinksBreakingTheRulesAreRefusedAndALinkEndIsReRoutedOrDropped()
        {
            GameRun.StartPlaying();
            var forester = GameRun.Build("construction.forester", new Vector2(-8, 6));
            var sawmill1 = GameRun.Build("construction.sawmill", new Vector2(-8, 12));
            var sawmill2 = GameRun.Build("construction.sawmill", new Vector2(-2, 12));
            var depot = GameRun.Build("construction.storage", new Vector2(-6, -4));
            // The first link, forester Out to storage_1 In, is accepted and counts for the start
            // quest's second objective.
            Link(Pin(forester, PinType.Out), Pin(Storage, PinType.In));
            Assert.Equal(1, DataManager.GetConfig<QuestDataSO>("quest.start").Objectives[1].Amount);

            Link(Pin(forester, PinType.Out), Pin(Storage, PinType.In)); // the same again
            Link(Pin(sawmill1, PinType.Out), Pin(sawmill2, PinType.In)); // planks to wood
            Link(Pin(depot, PinType.Out), Pin(Storage, PinType.In)); // any to any
            Link(Pin(depot, PinType.Out), Pin(sawmill1, PinType.In)); // across the forester
            // None of the four tries above made a link: storage_1 keeps one incoming link,
            // sawmill1 and the depot have no outgoing ones, and the statistic stays at 1.
            Assert.Single(Pin(Storage, PinType.In).Links);
            Assert.Empty(Pin(sawmill1, PinType.Out).Links);
            Assert.Empty(Pin(depot, PinType.Out).Links);
            Assert.Equal("1", ServiceLocator.Current.Get<PlayerStatisticManager>().GetAsText("term.endgame.message.03"));

            var link = Pin(forester, PinType.Out).Links[0];
            // Dragging the link by its In end onto sawmill2's In pin moves that end there.
            // Dropping it later on an empty point destroys the link.
            Drag(link, Pin(Storage, PinType.In).transform.position, Pin(sawmill2, PinType.In));
            Assert.Same(Pin(sawmill2, PinType.In), link.InPin);
            Assert.Empty(Pin(Storage, PinType.In).Links);
            Drag(link, Pin(sawmill2, PinType.In).transform.position, null, new Vector2(-14, 20));
            Assert.False(link);
            Assert.Empty(Pin(forester, PinType.Out).Links);
        }

        [Fact]
        public void StorageLimitHoldsWithTransfersInFlight()
        {
            GameRun.StartPlaying();
            // Restarts with the start quest done and 74 planks written into the save's master
            // storage.
            ResearchTests.RestartWithStartQuestDone(save => save["GlobalStuffStorage"]["location.master"]["stuff.planks"] = 74);
            var sawmill = BuildSawmillWithDepot();
            var shelf = GameRun.Build("construction.storage", new Vector2(-1, 6));
            // With no outgoing link for 20 seconds, the sawmill's planks collect in its own
            // outcome storage, 2 of them.
            GameRun.Seconds(20f);
            Assert.Equal(2, sawmill.Construction.OutcomeStorage[DataManager.GetConfig<StuffType>("stuff.planks")]);

            Link(Pin(sawmill, PinType.Out), Pin(Storage, PinType.In));
            Link(Pin(sawmill, PinType.Out), Pin(shelf, PinType.In));
            var links = Pin(sawmill, PinType.Out).Links;
            Assert.Equal(2, links.Count);
            Assert.Single(links, l => l.Follower.Follow); // one slot left at 74 of 75
            GameRun.Seconds(6f);
            // After six seconds the stock is exactly at its 75 limit, and neither follower is
            // still moving.
            Assert.Equal(75, Stock("stuff.planks"));
            Assert.DoesNotContain(links, l => l.Follower.Follow);
        }

        [Fact]
        public void WaterLinkNeedsTheResearchIsPaidSlowsItsFollowerAndIsRefunded()
        {
            GameRun.StartPlaying();
            ResearchTests.RestartWithStartQuestDone();
            var sawmill = GameRun.Build("construction.sawmill", new Vector2(10, 0));
            // Before research.waterlink is bought, this link from storage_1 to the sawmill at (10,
            // 0) is refused.
            Link(Pin(Storage, PinType.Out), Pin(sawmill, PinType.In));
            Assert.Empty(Pin(sawmill, PinType.In).Links);

            HostInput.Action("OpenResearchWindow");
            GameRun.Frames(2);
            // A pointer-down on the research.waterlink item buys it. Escape closes the window, and
            // the link is tried again only after 8.1 seconds.
            ServiceLocator.Current.Get<UIManager>().GetWindowByType<UIResearchMenu>(WindowType.ResearchMenu).GetComponentsInChildren<UIResearchMenuItem>()
                .First(i => SceneKit.Get<ResearchConfigSO>(i, "_config").ID == "research.waterlink").OnPointerDown(HostInput.Pointer(Vector2.zero));
            HostInput.Action("UIEscDown");
            GameRun.Seconds(8.1f);
            // The wood is read just before linking so that the link's cost can be measured against
            // it.
            var wood = Stock("stuff.wood");
            Link(Pin(Storage, PinType.Out), Pin(sawmill, PinType.In));
            var link = Pin(sawmill, PinType.In).Links.Single();
            Assert.Equal(wood - 3, Stock("stuff.wood")); // the crossing's 2 and 1 on its way
            GameRun.Seconds(3f);
            // A follower on this link moves at 0.25.
            Assert.Equal(0.25f, SceneKit.Get<SplineFollower>(link.Follower, "_follower").followSpeed);

            // Dropping the In end on an empty point removes the link, and the stock returns to the
            // wood read before it was made.
            Drag(link, Pin(sawmill, PinType.In).transform.position, null, new Vector2(12, 10));
            Assert.False(link);
            Assert.Equal(wood, Stock("stuff.wood"));
        }

        [Fact]
        public void UpkeepIsNotDeliveredOutOfEveryStorageRadius()
        {
            GameRun.StartPlaying();
            // The depot at (-20, 18) and the sawmill at (-9, 18) leave the sawmill outside every
            // storage radius. After 17 seconds it has no maintenance, and the fish is untouched at
            // 10.
            var depot = GameRun.Build("construction.storage", new Vector2(-20, 18));
            var sawmill = GameRun.Build("construction.sawmill", new Vector2(-9, 18));
            Link(Pin(depot, PinType.Out), Pin(sawmill, PinType.In));
            GameRun.Seconds(17f);

            Assert.Equal(ProductionStatusType.NoMaintenance, sawmill.Construction.ProductionStatus);
            Assert.Equal(10, Stock("stuff.fish"));

            // Dropped within the depot's radius: the upkeep is delivered and one recipe takes its wood.
            var camera = ServiceLocator.Current.Get<CameraManager>().MainCamera;
            // The sawmill is moved 5 units left, into the depot's radius. Its income wood is read
            // before release, so the 2 a recipe takes on the drop can be seen.
            Vector2 from = camera.WorldToScreenPoint(sawmill.Center), to = camera.WorldToScreenPoint(sawmill.Center + new Vector2(-5, 0));
            HostInput.MoveMouse(from);
            sawmill.OnPointerDown(HostInput.Pointer(from));
            HostInput.MoveMouse(to);
            sawmill.OnDrag(HostInput.Pointer(to));
            GameRun.Frames(1);
            var wood = sawmill.Construction.IncomeStorage[DataManager.GetConfig<StuffType>("stuff.wood")];
            sawmill.OnPointerUp(HostInput.Pointer(to));
            Assert.Equal(ProductionStatusType.Normal, sawmill.Construction.ProductionStatus);
            Assert.Equal(9, Stock("stuff.fish"));
            Assert.Equal(wood - 2, sawmill.Construction.IncomeStorage[DataManager.GetConfig<StuffType>("stuff.wood")]);
        }

        [Fact]
        public void SoundTextPlaysOverASawmillWorkingRecipeAfterRecipeUntilItIsPaused()
        {
            GameRun.StartPlaying();
            var sawmill = BuildSawmillWithDepot();
            // A second depot, also linked, feeds the same sawmill.
            var depot = GameRun.Build("construction.storage", new Vector2(-11.5f, 0));
            Link(Pin(depot, PinType.Out), Pin(sawmill, PinType.In));
            GameRun.Seconds(4f);
            Assert.Contains(ServiceLocator.Current.Get<SoundTextManager>().GetComponentsInChildren<SoundTextItem>(), i => i.name == "Rrrr!");
            // Six windows of three seconds each must all hear the sawmill, so the sound comes
            // again recipe after recipe.
            for (var i = 0; i < 6; i++) Assert.True(SawmillSoundWithin(3f));

            var camera = ServiceLocator.Current.Get<CameraManager>().MainCamera;
            Vector2 at = camera.WorldToScreenPoint(sawmill.Center);
            HostInput.MoveMouse(at);
            sawmill.OnPointerDown(HostInput.Pointer(at));
            GameRun.Frames(1);
            sawmill.OnPointerUp(HostInput.Pointer(at));
            GameRun.Seconds(1f);
            var inspector = ServiceLocator.Current.Get<UIManager>().GetWindowByType<UIInspector>(WindowType.Inspector);
            // A click on the sawmill opens the inspector, where tab 0 pauses it. After 3.5 seconds
            // more, six seconds pass with no sawmill sound.
            HostInput.Click(inspector.GetComponentsInChildren<UISliderTabsElement>()[0].GetComponent<UnityEngine.UI.Button>());
            Assert.Equal(ProductionStatusType.Paused, sawmill.Construction.ProductionStatus);
            GameRun.Seconds(3.5f);
            Assert.False(SawmillSoundWithin(6f));
        }

        [Fact]
        public void SoundTextsOfTwoSawmillsSharingAnAnimationEachEndTheirOwnItemAcrossAReload()
        {
            GameRun.StartPlaying();
            var depot = GameRun.Build("construction.storage", new Vector2(-11.5f, 4));
            // ToArray makes both builds happen before any linking. Each sawmill is fed from the
            // depot and delivers to storage_1.
            foreach (var sawmill in new[] { new Vector2(-6, 2), new Vector2(-6, 6) }.Select(i => GameRun.Build("construction.sawmill", i)).ToArray())
            {
                Link(Pin(depot, PinType.Out), Pin(sawmill, PinType.In));
                Link(Pin(sawmill, PinType.Out), Pin(Storage, PinType.In));
            }
            // Over 14 seconds, both sawmills had a sound text play started.
            Assert.Equal(2, WatchSoundTexts(14f));

            // A quick save and a quick load with three seconds to settle, then the same check must
            // count both sawmills again.
            HostInput.Action("QuickSave");
            GameRun.Frames(2);
            HostInput.Action("QuickLoad");
            GameRun.Seconds(3f);
            Assert.Equal(2, WatchSoundTexts(8f));
        }

        /// <summary>
        /// Steps the given time, checking every frame that no sound text's play ends before its last step and that no
        /// shown item is left with its play over; returns how many buildings had a play started in it.
        /// </summary>
        private static int WatchSoundTexts(float seconds)
        {
            // For each item, last keeps the sequence seen on the previous frame and its step
            // count. buildings collects the constructions in which a new sequence started.
            var last = new Dictionary<SoundTextItem, (QueueCommand play, int steps)>();
            var buildings = new HashSet<BaseConstruction>();
            // Seconds are stepped as 60 frames each.
            for (var i = 0; i < seconds * 60; i++)
            {
                GameRun.Frames(1);
                foreach (var item in ServiceLocator.Current.Get<SoundTextManager>().GetComponentsInChildren<SoundTextItem>(true))
                {
                    var play = SceneKit.Get<QueueCommand>(item, "_sequence");
                    var steps = play?.GetCommandsList().Count ?? 0;
                    // When an item's sequence is replaced, the previous one must have been down to
                    // its last step, so no play was cut short.
                    if (last.TryGetValue(item, out var before) && before.play != null && before.play != play) Assert.Equal(1, before.steps);
                    // A new non-null sequence counts the item's construction as having had a play
                    // started.
                    if (play != null && before.play != play) buildings.Add(item.Construction);
                    // An item is shown exactly while its sequence has steps left.
                    Assert.Equal(item.gameObject.activeSelf, steps > 0);
                    last[item] = (play, steps);
                }
            }
            return buildings.Count;
        }

        /// <summary>
        /// The level's starting storage node.
        /// </summary>
        private static BaseNode Storage => DataManager.GraphData.GetNodeByEntityID("storage_1");

        /// <summary>
        /// A storage and a sawmill beside storage_1 (both within its radius), wood linked from the storage to the
        /// sawmill, the link drawn from the sawmill's In pin.
        /// </summary>
        private static BaseNode BuildSawmillWithDepot()
        {
            var depot = GameRun.Build("construction.storage", new Vector2(-11.5f, 4));
            var sawmill = GameRun.Build("construction.sawmill", new Vector2(-6, 2));
            // The link is drawn from the sawmill's In pin to the depot's Out pin, the reverse of
            // the goods' direction, and is accepted that way.
            Link(Pin(sawmill, PinType.In), Pin(depot, PinType.Out));
            return sawmill;
        }

        /// <summary>
        /// Steps the given time; true if the sawmill's sound played in it.
        /// </summary>
        private static bool SawmillSoundWithin(float seconds)
        {
            var audio = ServiceLocator.Current.Get<AudioManager>();
            var heard = false;
            // The sound is checked every frame across the window.
            for (var i = 0; i < seconds * 60; i++, GameRun.Frames(1))
                heard |= audio.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == "sfx.st_sawmill");
            return heard;
        }

        /// <summary>
        /// Drags from the pin's own position onto the target pin.
        /// </summary>
        internal static void Link(BasePin from, BasePin to) => Drag(from, from.transform.position, to);

        /// <summary>
        /// Pointer down at from on a pin or a link, the mouse moved onto the target pin (entering it) or to the
        /// drop point, dragged, a frame, pointer up: as the EventSystem delivers them.
        /// </summary>
        private static void Drag<T>(T handler, Vector2 from, BasePin target, Vector2 drop = default)
            where T : IPointerDownHandler, IDragHandler, IPointerUpHandler
        {
            var camera = ServiceLocator.Current.Get<CameraManager>().MainCamera;
            // The target pin's position when given, otherwise the drop point. The Unity bool test
            // treats a destroyed pin as none.
            Vector2 start = camera.WorldToScreenPoint(from), end = camera.WorldToScreenPoint(target ? target.transform.position : drop);
            HostInput.MoveMouse(start);
            handler.OnPointerDown(HostInput.Pointer(start));
            // A frame is stepped after pointer-down, before the mouse moves.
            GameRun.Frames(1);
            HostInput.MoveMouse(end);
            // The target gets pointer-enter before the drag and pointer-exit after the release.
            // With no target, only the drag and release at the drop point are sent.
            target?.OnPointerEnter(HostInput.Pointer(end));
            handler.OnDrag(HostInput.Pointer(end));
            GameRun.Frames(1);
            handler.OnPointerUp(HostInput.Pointer(end));
            target?.OnPointerExit(HostInput.Pointer(end));
            GameRun.Frames(1);
        }

        /// <summary>
        /// The first pin of that type in the node's pin list.
        /// </summary>
        internal static BasePin Pin(BaseNode node, PinType type) => node.PinsList.First(i => i.Config.PinType == type);

        /// <summary>
        /// The count of one stuff type at location.master, looked up by its config.
        /// </summary>
        private static int Stock(string stuff) =>
            DataManager.GraphData.GlobalStuffStorage["location.master"][DataManager.GetConfig<StuffType>(stuff)];
    }
}

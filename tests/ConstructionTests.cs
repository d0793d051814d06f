/*
 * Drives building through the player's own inputs and checks the build menu's contents, the placed
 * node's position, state and cost, and placement while Ctrl is held. It also checks cancelling,
 * drag moves with snapping, and the inspector's pause and demolish. GameRun.Build opens the menu,
 * picks the tier tab, chain and build button, and clicks the map. The local Drag sends BaseNode
 * its pointer events directly, using screen points from the main camera. Stock reads counts from
 * the master location's global storage, so costs and refunds show as wood and stone going down or
 * up.
 */
using System.Linq;
using CALLENEX.Quests;
using CALLENEX.UI;
using Host;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ConstructionTests
    {
        [Fact]
        public void BuildMenuPlacesAConstructionThatWorksAfterItsBuildTime()
        {
            GameRun.StartPlaying();
            HostInput.Action("OpenBuildMenu");
            GameRun.Frames(2);

            var menu = ServiceLocator.Current.Get<UIManager>().GetWindowByType<UIBuildMenu>(WindowType.BuildMenu);
            Assert.Equal(1, DataManager.GetConfig<QuestDataSO>("quest.camera").Objectives[2].Amount);
            // On a new game only the tier1 tab is offered, with these four chain buttons in this
            // order.
            Assert.Equal(new[] { "tier.tier1" }, menu.GetComponentsInChildren<UISliderTabsElement>().Select(i => i.BaseData.ID));
            Assert.Equal(new[] { "construction.storage", "construction.forester", "construction.fisherman", "construction.sawmill" },
                menu.GetComponentsInChildren<UIBuildMenuChainButton>().Select(i => i.TargetConfig.ID));
            // Index 3 is the sawmill chain; a frame later its build buttons are the forester and
            // the sawmill.
            HostInput.Click(SceneKit.Get<Button>(menu.GetComponentsInChildren<UIBuildMenuChainButton>()[3], "_btn"));
            GameRun.Frames(1);
            var buttons = menu.GetComponentsInChildren<UIBuildMenuButton>();
            Assert.Equal(new[] { "construction.forester", "construction.sawmill" }, buttons.Select(i => i.CurrentConstruction.ID));
            // Hovering the sawmill's button fills the details panel: a five-second recipe timer
            // and cost rows for wood and stone.
            SceneKit.Get<UIBuildMenuButtonDetailsHover>(buttons[1], "_detailsHover").OnPointerEnter(HostInput.Pointer(Vector2.zero));
            Assert.Equal("00:05", SceneKit.Get<TMPro.TextMeshProUGUI>(menu, "_recipesTimer").text);
            Assert.Equal(new[] { "stuff.wood", "stuff.stone" }, SceneKit.Get<Transform>(menu, "_costRowContainer").GetComponentsInChildren<UIStuffRow>().Select(i => i.SType.ID));

            // wait: false checks the state right after the click. The menu is closed, the node
            // sits at the given top-left position, it is under construction, and 3 wood has been
            // taken from the 30 at the start.
            var node = GameRun.Build("construction.forester", new Vector2(-8, 6), wait: false);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(new Vector3(-8, 6, 0), node.transform.position);
            Assert.Equal(NodeGeneratorStateType.UnderConstruction, node.Generator.State);
            Assert.Equal(27, Stock("stuff.wood"));
            // 4.1 seconds pass the forester's build time, after which it works, has its one pin,
            // and is counted by the start quest's first objective and a player statistic.
            GameRun.Seconds(4.1f);
            Assert.Equal(NodeGeneratorStateType.Work, node.Generator.State);
            Assert.IsType<ForesterConstruction>(node.Construction);
            Assert.Single(node.PinsList);
            Assert.Equal(1, DataManager.GetConfig<QuestDataSO>("quest.start").Objectives[0].Amount);
            Assert.Equal("1", ServiceLocator.Current.Get<PlayerStatisticManager>().GetAsText("term.endgame.message.04"));
        }

        [Fact]
        public void CtrlKeepsPlacingUntilTheStockIsShortThenNothingIsTaken()
        {
            GameRun.StartPlaying();
            // The storage goes in first. From then on Ctrl is held, so the build cursor stays
            // after each placement.
            GameRun.Build("construction.storage", new Vector2(-30, 20), wait: false);
            Keyboard.current.leftCtrlKey.SetPressed(true);
            var sawmill = GameRun.Build("construction.sawmill", new Vector2(-30, 14), wait: false).Construction.Config;
            // Clicks at x = -25, -20, -15, -10 follow the sawmill Build placed at -30, which makes
            // five tries. Only four sawmills exist afterwards, and the stock left is 1 wood and 2
            // stone, so the try that could not be paid took nothing.
            for (var x = -25; x <= -10; x += 5) GameRun.Click(new Vector2(x, 14) + sawmill.Center);

            Assert.Equal(4, DataManager.GraphData.GetNodesByConstructionType(sawmill).Count);
            Assert.Equal(1, Stock("stuff.wood"));
            Assert.Equal(2, Stock("stuff.stone"));
        }

        [Fact]
        public void AnOverlappedClickOrACancelTakesNothing()
        {
            GameRun.StartPlaying();
            // storage_1 is the level's starting storage, whose radius is shown while a cursor is
            // out.
            var storage1 = DataManager.GraphData.GetNodeByEntityID("storage_1");
            Keyboard.current.leftCtrlKey.SetPressed(true);
            // Build returns the placed node, skipping cursors, so with Ctrl held the still-live
            // cursor is the last graph node.
            var storage = GameRun.Build("construction.storage", new Vector2(-8, 12), wait: false).Construction.Config;
            Keyboard.current.leftCtrlKey.SetPressed(false);
            var cursor = DataManager.GraphData.GraphNodes.Last();
            Assert.Equal(NodeGeneratorStateType.Cursor, cursor.Generator.State);
            Assert.True(storage1.RadiusShape.gameObject.activeSelf);

            // One unit off the storage just built at (-8, 12), the click lands overlapped: the
            // cursor moves there but nothing is placed.
            GameRun.Click(new Vector2(-7, 11) + storage.Center);
            Assert.True(cursor.IsOverlapped);
            Assert.Equal(new Vector3(-7, 11, 0), cursor.transform.position);
            // A right click cancels the cursor. It is destroyed (false as a Unity object) and the
            // radius is hidden. Two storages remain, and the wood is 25: 30 less the one storage
            // placed.
            GameRun.Click(new Vector2(-20, 20), right: true);

            Assert.False(cursor);
            Assert.False(storage1.RadiusShape.gameObject.activeSelf);
            Assert.Equal(2, DataManager.GraphData.GetNodesByConstructionType(storage).Count);
            Assert.Equal(25, Stock("stuff.wood"));
        }

        [Fact]
        public void DraggedNodeMovesSnappedAndSlidesBackFromAnotherNode()
        {
            GameRun.StartPlaying();
            var node = GameRun.Build("construction.forester", new Vector2(-8, 6));

            // From (-8, 6), a move of (2.3, -3.2) aims at (-5.7, 2.8), which snaps to (-5.5, 3). A
            // drag opens no window.
            Drag(node, node.Center, node.Center + new Vector2(2.3f, -3.2f));
            Assert.Equal(new Vector3(-5.5f, 3, 0), node.transform.position);
            Assert.False(ServiceLocator.Current.Get<UIManager>().HasOpenedWindow);

            // Dropping onto storage_1 is refused. The global change lock is held while the node
            // slides back over half a second to where it was.
            Drag(node, node.Center, DataManager.GraphData.GetNodeByEntityID("storage_1").Center);
            Assert.True(GraphManager.IsGlobalChangesLock);
            GameRun.Seconds(0.5f);
            Assert.Equal(new Vector3(-5.5f, 3, 0), node.transform.position);
            Assert.False(GraphManager.IsGlobalChangesLock);
        }

        [Fact]
        public void ClickOpensTheInspectorThatPausesAndDemolishesWithARefund()
        {
            GameRun.StartPlaying();
            var uiManager = ServiceLocator.Current.Get<UIManager>();
            var inspector = uiManager.GetWindowByType<UIInspector>(WindowType.Inspector);
            var node = GameRun.Build("construction.sawmill", new Vector2(-8, 12));
            var pins = node.PinsList.ToList();
            // With from equal to to, Drag sends no OnDrag, so this is a click, and the inspector
            // is open a second later.
            Drag(node, node.Center, node.Center);
            GameRun.Seconds(1);

            Assert.True(uiManager.IsOpenedWindow(WindowType.Inspector));
            // A sawmill's inspector shows these five widgets in this order.
            Assert.Equal(new[] { "UINodeStorageWidget", "UIRecipeInspectorWidget", "UIMaintenanceInspectorWidget", "UIWarningInspectorWidget", "UITogglesInspectorWidget" },
                inspector.GetComponentsInChildren<UIBaseInspectorWidget>().Select(i => i.GetType().Name));
            var tabs = inspector.GetComponentsInChildren<UISliderTabsElement>();
            // Tab 0 pauses production. Escape closes the inspector, a second click reopens it, and
            // tab 1 resumes.
            HostInput.Click(tabs[0].GetComponent<Button>());
            Assert.Equal(ProductionStatusType.Paused, node.Construction.ProductionStatus);
            HostInput.Action("UIEscDown");
            Drag(node, node.Center, node.Center);
            GameRun.Seconds(1);
            tabs = inspector.GetComponentsInChildren<UISliderTabsElement>(); // reopened, showing the pause
            HostInput.Click(tabs[1].GetComponent<Button>());
            Assert.NotEqual(ProductionStatusType.Paused, node.Construction.ProductionStatus);

            // Demolishing removes the node and all its pins and refunds the full cost: the stock
            // is back to 30 wood and 10 stone, and no window stays open.
            HostInput.Click(SceneKit.Get<Button>(inspector, "_demolishButton"));
            GameRun.Seconds(1);
            Assert.False(node);
            Assert.All(pins, pin => Assert.False(pin));
            Assert.Equal(30, Stock("stuff.wood"));
            Assert.Equal(10, Stock("stuff.stone"));
            Assert.False(uiManager.HasOpenedWindow);

            var storage = DataManager.GraphData.GetNodeByEntityID("storage_1");
            // Clicking storage_1 opens its storage widget, whose four rows show the counts against
            // the 75 limit.
            Drag(storage, storage.Center, storage.Center);
            GameRun.Seconds(1);
            var storageWidget = inspector.GetComponentInChildren<UIStorageInspectorWidget>();
            Assert.Equal(new[] { "30/75", "10/75", "10/75", "10/75" }, storageWidget.GetComponentsInChildren<UIStuffRow>()
                .Select(i => SceneKit.Get<TMPro.TextMeshProUGUI>(i, "_stuffCountText").text));
        }

        /// <summary>
        /// Pointer down on the node, the mouse moved and dragged, pointer up: as the EventSystem delivers them.
        /// </summary>
        private static void Drag(BaseNode node, Vector2 from, Vector2 to)
        {
            var camera = ServiceLocator.Current.Get<CameraManager>().MainCamera;
            Vector2 start = camera.WorldToScreenPoint(from), end = camera.WorldToScreenPoint(to);
            HostInput.MoveMouse(start);
            node.OnPointerDown(HostInput.Pointer(start));
            HostInput.MoveMouse(end);
            // OnDrag is sent only when the pointer moved, so equal points read as a click.
            if (end != start) node.OnDrag(HostInput.Pointer(end));
            // One frame is stepped between the drag and the pointer-up.
            GameRun.Frames(1);
            node.OnPointerUp(HostInput.Pointer(end));
        }

        /// <summary>
        /// The count of one stuff type at location.master, looked up by its config.
        /// </summary>
        private static int Stock(string stuff) =>
            DataManager.GraphData.GlobalStuffStorage["location.master"][DataManager.GetConfig<StuffType>(stuff)];
    }
}

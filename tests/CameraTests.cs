/*
 * Plays the game through the test host and checks the camera end to end: zoom steps, keyboard and
 * screen-edge panning, mouse drags, and the move to a mission location and back. Input goes in
 * through HostInput actions, mouse positions and pointer events, and GameRun advances frames or
 * seconds of game time before each group of assertions reads state back. The checks read the
 * camera manager and UI manager from ServiceLocator, quest objective amounts from DataManager
 * configs, and private fields through SceneKit. Each test starts its own play session with
 * GameRun.StartPlaying, and the last one also restarts from the quick save to check what was kept.
 */
using CALLENEX.Quests;
using CALLENEX.UI;
using Cinemachine;
using Host;
using Tokyo.Fader;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CameraTests
    {
        private static readonly Vector2 Center = new Vector2(960f, 540f);
        /// <summary>
        /// Camera here means the CameraManager, not UnityEngine.Camera, and each read looks it up
        /// again through ServiceLocator.Current instead of caching it.
        /// </summary>
        private static CameraManager Camera => ServiceLocator.Current.Get<CameraManager>();
        private static UIManager UI => ServiceLocator.Current.Get<UIManager>();
        /// <summary>
        /// Reads the Amount of one objective, by index, from the quest's QuestDataSO config.
        /// </summary>
        private static int QuestAmount(string quest, int objective) => DataManager.GetConfig<QuestDataSO>(quest).Objectives[objective].Amount;

        // The drag inputs as PlayerInput sends them: press, the mouse moved by delta, release.
        private static void Drag(Vector2 delta)
        {
            Mouse.current.SetPosition(Center);
            HostInput.Action("StartDragCamera");
            Mouse.current.SetPosition(Center + delta);
            HostInput.Action("DragCamera", delta);
            HostInput.Action("StopDragCamera");
            GameRun.Frames(1);
        }

        // A click on the node as the EventSystem delivers it, then the inspector's show animation.
        private static void ClickNode(string id)
        {
            var node = DataManager.GraphData.GetNodeByEntityID(id);
            node.OnPointerDown(HostInput.Pointer(Center));
            node.OnPointerUp(HostInput.Pointer(Center));
            GameRun.Seconds(0.6f);
        }

        [Fact]
        public void ZoomStaysWithinItsBounds()
        {
            GameRun.StartPlaying();
            Mouse.current.SetPosition(Center);
            // Each step is one zoom input followed by one frame; twenty steps in each direction
            // drive the size to its lower and then its upper bound.
            for (var i = 0; i < 20; i++)
            {
                HostInput.Action("CameraZoom", 1f);
                GameRun.Frames(1);
            }
            Assert.Equal(16f, Camera.MainCamera.orthographicSize);
            Assert.Equal(1, QuestAmount("quest.camera", 1));

            for (var i = 0; i < 20; i++)
            {
                HostInput.Action("CameraZoom", -1f);
                GameRun.Frames(1);
            }
            Assert.Equal(32f, Camera.MainCamera.orthographicSize);
        }

        [Fact]
        public void KeyboardAndScreenEdgeMoveTheCameraWithinTheLocation()
        {
            GameRun.StartPlaying();
            HostInput.Action("CameraMove", Vector2.right);
            GameRun.Seconds(1f);
            HostInput.Action("CameraMove", Vector2.zero);
            GameRun.Seconds(1f);
            // Ten more frames with no move input must leave the virtual camera where it was, so
            // the pan has fully stopped within the second after CameraMove went back to zero.
            var stopped = Camera.VirtualCameraPosition;
            GameRun.Frames(10);
            Assert.Equal(stopped, Camera.VirtualCameraPosition);
            Assert.InRange(stopped.x, 12f, 30f);
            Assert.Equal(1, QuestAmount("quest.camera", 0));

            // The top edge pans up until the master location's bounds (top at y 30) hold the camera.
            HostInput.MoveMouse(new Vector2(960f, 1079f));
            GameRun.Seconds(4f);
            HostInput.MoveMouse(Center);
            GameRun.Seconds(1f);
            Assert.Equal(30f, Camera.MainCamera.transform.position.y);
            // The virtual camera may sit up to one unit past the bound while the main camera's y
            // is held at exactly 30.
            Assert.InRange(Camera.VirtualCameraPosition.y, 30f, 31f);
        }

        [Fact]
        public void DraggingMovesTheCameraAndClosesTheWindowOnceFarEnough()
        {
            GameRun.StartPlaying();
            ClickNode("ship_1");
            Assert.True(UI.IsOpenedWindow(WindowType.Inspector));

            // 24 world units over 540 pixels: 9 pixels stay under the half-unit threshold, 90 more move 4 units.
            Drag(new Vector2(-9f, 0f));
            GameRun.Seconds(0.6f);
            Assert.True(UI.IsOpenedWindow(WindowType.Inspector));
            Drag(new Vector2(-90f, 0f));
            GameRun.Seconds(0.6f);
            Assert.False(UI.HasOpenedWindow);
            // The 9-pixel drag still moved the camera 0.4 units (9 × 24 / 540), so the two drags
            // add up to 4.4 though only the second closed the window.
            Assert.Equal(4.4f, Camera.VirtualCameraPosition.x, 3);
        }

        [Fact]
        public void GoingToAMissionAndBackKeepsEachCameraPosition()
        {
            GameRun.StartPlaying();
            // The intro has brought the camera to the master location's start, at the intro curve's last size.
            Assert.Equal(new Vector3(0f, 0f, -10f), Camera.VirtualCameraPosition);
            Assert.Equal(24f, Camera.MainCamera.orthographicSize);
            Assert.True(UI.IsShownRootUI);

            // Moves the master location's camera to x 4, which the return from the mission must
            // restore.
            Drag(new Vector2(-90f, 0f));
            ClickNode("ship_1");
            // The first UIButton found under the inspector window; clicking it starts the move to
            // the mission location.
            var go = UI.GetWindowByType<UIInspector>(WindowType.Inspector).GetComponentInChildren<UIButton>();
            HostInput.Click(go);
            GameRun.Seconds(0.5f);
            Assert.True(InputManager.IsBlocked);
            Assert.Equal(1f, TokyoFader.Alpha);
            // Esc arrives while the transition still blocks input; the checks below expect no
            // window open once the island has loaded.
            HostInput.Action("UIEscDown");
            GameRun.Seconds(0.6f);

            var confiner = SceneKit.Get<CinemachineConfiner>(Camera, "_confiner");
            var titleBar = UI.GetPanelByType<UIMissionTitleBar>(PanelType.MissionTitleBar);
            var back = SceneKit.Get<Button>(titleBar, "_backButton");
            Assert.Equal("location.island", DataManager.GraphData.CurrentLocation.ID);
            Assert.Equal(new Vector3(100f, 0f, -10f), Camera.VirtualCameraPosition);
            // The confiner now bounds the camera with the second location collider instead of the
            // master location's.
            Assert.Same(GraphManager.Instance().LocationColliders[1].Collider, confiner.m_BoundingShape2D);
            Assert.False(InputManager.IsBlocked);
            Assert.False(UI.HasOpenedWindow);
            Assert.True(back.gameObject.activeSelf);
            Assert.Equal("Stone Island", SceneKit.Get<I2.Loc.Localize>(titleBar, "_titleMissionText").GetComponent<TMPro.TMP_Text>().text);

            // 45 pixels at 24 units per 540 move the island camera 2 units in y, the value read
            // back from the save at the end.
            Drag(new Vector2(0f, -45f));
            HostInput.Click(back);
            GameRun.Seconds(1.1f);
            Assert.Equal("location.master", DataManager.GraphData.CurrentLocation.ID);
            // The master location's camera is back at x 4 from the first drag, not at the island's
            // position.
            Assert.Equal(new Vector3(4f, 0f, -10f), Camera.VirtualCameraPosition);
            Assert.False(back.gameObject.activeSelf);

            // Saved with the level: a second start on the save keeps both positions and runs no intro.
            HostInput.Action("QuickSave");
            GameRun.StartPlaying(GameRun.DataPath);
            Assert.Equal(new Vector3(4f, 0f, -10f), Camera.VirtualCameraPosition);
            // The island's own last position, y 2 from the vertical drag, survives the save and
            // restart alongside the master position.
            Assert.Equal(2f, GraphManager.Instance().LastZoneCameraPosition["location.island"].y, 3);
        }
    }
}

/*
 * Checks how the speed hotkeys and the game speed bar's tabs set Time.timeScale. Speed input does
 * nothing before the consent window is answered, and the scale is held at 0 while the pause menu
 * is open.
 */
using CALLENEX.UI;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameSpeedTests
    {
        [Fact]
        public void SpeedHotkeysAndBarTabsSetTheTimeScale()
        {
            GameRun.StartPlaying();

            // SetGameSpeed3 sets 3x. PauseGameSpeed pauses, and pressing it again restores the
            // speed it paused from.
            HostInput.Action("SetGameSpeed3");
            Assert.Equal(3f, Time.timeScale);
            HostInput.Action("PauseGameSpeed");
            Assert.Equal(0f, Time.timeScale);
            HostInput.Action("PauseGameSpeed");
            Assert.Equal(3f, Time.timeScale);

            // The bar opened on 1x; its tab, clicked after the hotkeys, sets 1x again.
            GameRun.Frames(1);
            var bar = ServiceLocator.Current.Get<UIManager>().GetPanelByType<UIGameSpeedBar>(PanelType.GameSpeedBar);
            // Tab index 1 is 1x, so clicking it after the hotkeys brings the scale back to 1.
            HostInput.Click(bar.GetComponentsInChildren<UISliderTabsElement>()[1].GetComponent<Button>());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void SpeedInputIsIgnoredWhileInputIsBlockedOrThePauseMenuIsOpen()
        {
            // Start, without StartPlaying, leaves the consent window waiting, so the hotkey leaves
            // the scale at 1.
            GameRun.Start(frames: 900);
            HostInput.Action("SetGameSpeed3");
            Assert.Equal(1f, Time.timeScale);

            var uiManager = ServiceLocator.Current.Get<UIManager>();
            HostInput.Click(SceneKit.Get<Button>(uiManager.GetWindowByType(WindowType.StartPlay), "_playButton"));
            GameRun.Seconds(6f);
            HostInput.Action("UIEscDown");
            GameRun.Frames(30);
            Assert.True(uiManager.IsOpenedWindow(WindowType.PauseMenu));
            // While the pause menu is open, neither hotkey moves the scale off 0. Closing the menu
            // returns it to 1, not 3.
            HostInput.Action("SetGameSpeed3");
            HostInput.Action("PauseGameSpeed");
            Assert.Equal(0f, Time.timeScale);

            HostInput.Action("UIEscDown");
            GameRun.Frames(30);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}

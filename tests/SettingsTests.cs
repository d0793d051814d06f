/*
 * Tests drive the settings window the way a player would: Esc, then the pause menu's options
 * button, then changes to its rows. They then boot again from the same data path to check that
 * each value was stored and applied again. Rows are found by their setting ID. A toggle row's
 * options and the window's category tabs are both UISliderTabsElement children of a private
 * _uiSliderTabs, so one helper serves both. The last test checks that the game's
 * LocalizationManager is the only I2 parameter manager and resolves nested terms.
 */
using System.Linq;
using CALLENEX.Audio;
using CALLENEX.UI;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ChangedVolumeReachesTheMixerAndIsThereAfterARestart()
        {
            GameRun.StartPlaying();
            var menu = OpenSettings();
            // With the settings window open the game is paused, so time scale is 0.
            Assert.Equal(0f, Time.timeScale);

            // Setting the slider's value directly fires its change handler. A value of 5 must
            // arrive on the mixer as -20 on VolumeMaster, both at once and after the restart.
            SceneKit.Get<Slider>(Row<UISliderSettingRow>(menu, "term.settings.mastervolume"), "_valueSlider").value = 5f;
            Assert.Equal(-20f, MixerValue("VolumeMaster"));

            GameRun.StartPlaying(GameRun.DataPath);
            Assert.Equal(-20f, MixerValue("VolumeMaster"));
        }

        [Fact]
        public void VideoAndGameRowsApplyAtOnceAndComeBackAfterARestart()
        {
            GameRun.StartPlaying();
            var menu = OpenSettings();

            // Tab 1 holds the video rows, and options are picked by index. Window mode 0 must give
            // exclusive full screen, FPS limit 0 must give 30, vsync 1 must give vSyncCount 0, and
            // resolution entry 0 must give width 1280.
            HostInput.Click(Tabs(menu)[1].GetComponent<Button>());
            HostInput.Click(Options(menu, "term.settings.windowmode")[0].GetComponent<Button>());
            HostInput.Click(Options(menu, "term.settings.fpslimit")[0].GetComponent<Button>());
            HostInput.Click(Options(menu, "term.settings.vsync")[1].GetComponent<Button>());
            SceneKit.Get<TMP_Dropdown>(Row<UIDropdownSettingsRow>(menu, "term.settings.windowresolution"), "_dropdown").value = 0;
            Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(1280, Screen.width);

            // Tab 2 holds the game rows. Language option 1 switches I2 to French, and the row's
            // own label is localized again at once.
            HostInput.Click(Tabs(menu)[2].GetComponent<Button>());
            HostInput.Click(Options(menu, "term.settings.language")[1].GetComponent<Button>());
            Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
            Assert.Equal("Langue", Row<UIToggleSettingRow>(menu, "term.settings.language").TextLocalize.GetComponent<TextMeshProUGUI>().text);

            GameRun.StartPlaying(GameRun.DataPath);
            Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
            Assert.Equal(1280, Screen.width);
            Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);

            // The locale's suffix: the storage inspector's category labels end with " :" in French.
            var storage = DataManager.GraphData.GetNodeByEntityID("storage_1");
            // Pointer down and then up on the storage node opens the Inspector window, which is
            // checked a second later.
            storage.OnPointerDown(HostInput.Pointer(Vector2.zero));
            storage.OnPointerUp(HostInput.Pointer(Vector2.zero));
            GameRun.Seconds(1f);
            var category = ServiceLocator.Current.Get<UIManager>().GetWindowByType(WindowType.Inspector).GetComponentInChildren<UIStorageInspectorWidgetCategoryElement>();
            Assert.EndsWith(" :", SceneKit.Get<I2.Loc.Localize>(category, "_locCategory").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void NestedTermResolvesThroughTheGamesParameterManager()
        {
            GameRun.Start();

            // Assert.Single fails if any other parameter manager is registered with I2.
            var manager = Assert.Single(I2.Loc.LocalizationManager.ParamManagers);
            Assert.Same(ServiceLocator.Current.Get<LocalizationManager>(), manager);
            // The term is resolved to its full text with the nested values filled in. A name the
            // manager does not know gives null.
            Assert.Equal("Again: +25 storage in Mainland. And +50 in Stone Island.", manager.GetParameterValue("Research/research.storage2_desc"));
            Assert.Null(manager.GetParameterValue("CONSTRUCTION_1"));
        }

        /// <summary>
        /// The settings window as the player opens it: Esc, then the pause menu's options button.
        /// </summary>
        public static UISettingsMenu OpenSettings()
        {
            var uiManager = ServiceLocator.Current.Get<UIManager>();
            HostInput.Action("UIEscDown");
            // Thirty frames let the pause menu open before its options button is clicked. The same
            // wait follows the click before the settings window is checked.
            GameRun.Frames(30);
            HostInput.Click(SceneKit.Get<Button>(uiManager.GetWindowByType(WindowType.PauseMenu), "_optionsButton"));
            GameRun.Frames(30);
            Assert.True(uiManager.IsOpenedWindow(WindowType.SettingsMenu));
            return uiManager.GetWindowByType<UISettingsMenu>(WindowType.SettingsMenu);
        }

        public static UISliderTabsElement[] Options(UISettingsMenu menu, string setting) => Tabs(Row<UIToggleSettingRow>(menu, setting));

        // The settings window's category tabs, or a toggle row's options.
        public static UISliderTabsElement[] Tabs(Component owner) =>
            SceneKit.Get<UISliderTabs>(owner, "_uiSliderTabs").GetComponentsInChildren<UISliderTabsElement>();

        /// <summary>
        /// Single throws if no row, or more than one row, of that type has the given setting ID.
        /// </summary>
        private static T Row<T>(UISettingsMenu menu, string setting) where T : UIBaseSettingRow =>
            menu.GetComponentsInChildren<T>().Single(row => row.Setting.ID == setting);

        private static float MixerValue(string name)
        {
            // The mixer is read from AudioManager's private _mixer field.
            SceneKit.Get<AudioMixer>(ServiceLocator.Current.Get<AudioManager>(), "_mixer").GetFloat(name, out var value);
            return value;
        }
    }
}

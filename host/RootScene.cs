// The scene `_root`, built in code as Unity would load it: GameManager with its managers, the camera rig and the UI.
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Audio;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.UI;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityEngine.Video;
using static Host.SceneKit;

namespace Host
{
    public static class RootScene
    {
        public static void Build()
        {
            var gameManager = Go("GameManager").AddComponent<GameManager>();
            var root = gameManager.transform;

            var cameraManager = Add<CameraManager>(root, "CameraManager");
            var mainCamera = Go("Main Camera", cameraManager.transform);
            mainCamera.AddComponent<CinemachineBrain>();
            Set(cameraManager, "_mainCamera", mainCamera.AddComponent<Camera>());
            Set(cameraManager, "_confiner", cameraManager.GetComponentInChildren<CinemachineVirtualCamera>().gameObject.AddComponent<CinemachineConfiner>());
            Get<CinemachineVirtualCamera>(cameraManager, "_vCam").m_Lens.OrthographicSize = 24f;
            Set(cameraManager, "_introSizeCurve", new AnimationCurve(new Keyframe(0f, 60f), new Keyframe(1f, 24f)));

            var inputObject = Go("InputManager", root);
            inputObject.AddComponent<PlayerInput>();
            inputObject.AddComponent<InputSystemUIInputModule>();
            var inputManager = inputObject.AddComponent<InputManager>();
            Go("EventSystem", root).AddComponent<EventSystem>();

            var audioManager = Add<AudioManager>(root, "AudioManager");
            Set(audioManager, "_mixer", new AudioMixer { name = "Mixer" });
            Set(audioManager, "_storage", AssetLoader.Get("AudioClipStorage"));
            Set(audioManager, "_musicPlaylist", new[] { AssetLoader.Get<AudioClip>("music.theme1"), AssetLoader.Get<AudioClip>("music.theme2") });
            Get<AudioSource>(audioManager, "_audioSourceProto").gameObject.SetActive(false);

            var settingsManager = Add<SettingsManager>(root, "SettingsManager");
            foreach (var (field, asset) in SETTINGS) Set(settingsManager, field, AssetLoader.Get(asset));

            var localizationManager = Add<LocalizationManager>(root, "LocalizationManager");
            var uiManager = BuildUI(root, localizationManager);

            Set(gameManager, "_cameraManager", cameraManager);
            Set(gameManager, "_inputManager", inputManager);
            Set(gameManager, "_uiManager", uiManager);
            Set(gameManager, "_audioManager", audioManager);
            Set(gameManager, "_settingsManager", settingsManager);
            Set(gameManager, "_localizationManager", localizationManager);
            Set(gameManager, "_dataStorage", AssetLoader.Get("DataStorage"));
            Set(gameManager, "_graphData", AssetLoader.Get("GraphData"));
            Set(gameManager, "_backtraceConfig", AssetLoader.Get("BacktraceConfiguration"));
        }

        private static readonly (string, string)[] SETTINGS =
        {
            ("_audioMasterVolume", "term.settings.mastervolume"), ("_audioMusicVolume", "term.settings.musicvolume"),
            ("_audioSFXVolume", "term.settings.sfxvolume"), ("_videoWindowResolution", "term.settings.windowresolution"),
            ("_videoWindowMode", "term.settings.windowmode"), ("_videoFPSLimit", "term.settings.fpslimit"),
            ("_videoVSync", "term.settings.vsync"), ("_language", "term.settings.language"), ("_sharingData", "term.settings.sharingdata"),
        };

        private static UIManager BuildUI(Transform root, LocalizationManager localizationManager)
        {
            var canvas = Go("Canvas", root, true);
            canvas.AddComponent<Canvas>();
            var uiManager = canvas.AddComponent<UIManager>();
            Wire(uiManager);
            Get<GameObject>(uiManager, "_loadingScreen").SetActive(false);
            Get<GameObject>(uiManager, "_publisherLogoScreen").SetActive(false);
            Get<GameObject>(uiManager, "_developerLogoScreen").SetActive(false);
            Get<UIAlert>(uiManager, "_alert").gameObject.SetActive(false);
            AlertButtons(Get<UIAlert>(uiManager, "_alert"));
            var ui = canvas.transform;

            var startPlay = Add<UIStartPlayWindow>(ui, "StartPlayWindow");
            var pauseMenu = Add<UIPauseMenu>(ui, "PauseMenu");
            var settingsMenu = BuildSettingsMenu(ui);
            var credits = Add<UICreditsWindow>(ui, "CreditsWindow");
            var demoEnd = Add<UIDemoEndWindow>(ui, "DemoEndWindow");
            var buildMenu = Add<UIBuildMenu>(ui, "BuildMenu");
            var researchMenu = BuildResearchMenu(ui);
            var inspector = Add<UIInspector>(ui, "Inspector");
            Set(uiManager, "_windows", new List<UIManager.WindowEntity>
            {
                new UIManager.WindowEntity { WindowType = WindowType.StartPlay, Window = startPlay },
                new UIManager.WindowEntity { WindowType = WindowType.PauseMenu, Window = pauseMenu },
                new UIManager.WindowEntity { WindowType = WindowType.SettingsMenu, Window = settingsMenu },
                new UIManager.WindowEntity { WindowType = WindowType.CreditsWindow, Window = credits },
                new UIManager.WindowEntity { WindowType = WindowType.DemoEndWindow, Window = demoEnd },
                new UIManager.WindowEntity { WindowType = WindowType.BuildMenu, Window = buildMenu },
                new UIManager.WindowEntity { WindowType = WindowType.ResearchMenu, Window = researchMenu },
                new UIManager.WindowEntity { WindowType = WindowType.Inspector, Window = inspector },
            });
            foreach (var window in new UIBaseWindow[] { startPlay, pauseMenu, settingsMenu, credits, demoEnd, buildMenu, researchMenu, inspector })
                window.gameObject.SetActive(false);

            var titleBar = BuildMissionAndSocialUI(ui, uiManager, inspector);
            var functionButtons = Add<FunctionButtonsPanel>(ui, "FunctionButtonsPanel");
            Set(functionButtons, "_unlockResearchQuest", AssetLoader.Get("quest.start"));
            Get<Button>(functionButtons, "_researchButton").onClick.AddListener(functionButtons.OpenResearchWindow);
            Set(uiManager, "_panels", new List<UIManager.PanelEntity>
            {
                new UIManager.PanelEntity { PanelType = PanelType.FunctionButtonsPanel, Panel = functionButtons },
                new UIManager.PanelEntity { PanelType = PanelType.GameSpeedBar, Panel = BuildGameSpeedBar(ui) },
                new UIManager.PanelEntity { PanelType = PanelType.MissionTitleBar, Panel = titleBar },
            });
            return uiManager;
        }

        // The social buttons, the pause button, the inspector's top buttons (the mission's go button) and the mission title bar.
        private static UIMissionTitleBar BuildMissionAndSocialUI(Transform ui, UIManager uiManager, UIInspector inspector)
        {
            var social = Get<GameObject>(uiManager, "_socialButtonsPanel").transform;
            Add<Button>(social, "DiscordButton").onClick.AddListener(uiManager.OpenDiscord);
            Add<Button>(social, "TwitterButton").onClick.AddListener(uiManager.OpenTwitter);
            Add<Button>(social, "SteamButton").onClick.AddListener(uiManager.OpenSteam);
            Add<Button>(ui, "PauseButton").onClick.AddListener(uiManager.OpenPauseMenu);

            var topButtons = Add<UITopButtonsInspectorWidget>(inspector.transform, "TopButtonsWidget");
            Add<UITopButtonsInspectorWidgetElement>(Get<Transform>(topButtons, "_buttonsContainer"), "Row");
            Get<List<UIBaseInspectorWidget>>(inspector, "_widgets").Add(topButtons);

            var titleBar = Add<UIMissionTitleBar>(ui, "MissionTitleBar");
            Set(titleBar, "_graphData", AssetLoader.Get("GraphData"));
            Get<Button>(titleBar, "_backButton").onClick.AddListener(titleBar.OnBackButtonClick);
            return titleBar;
        }

        private static UIResearchMenu BuildResearchMenu(Transform ui)
        {
            var menu = Add<UIResearchMenu>(ui, "ResearchMenu");
            Set(menu, "_graphData", AssetLoader.Get("GraphData"));
            Set(menu, "_costTargetLocation", AssetLoader.Get("location.master"));
            Set(menu, "_categories", new[] { "term.researchcategory.constructions", "term.researchcategory.upgrades" }.Select(AssetLoader.Get<UITerm>));
            TabTemplate(Get<UISliderTabs>(menu, "_uiSliderTabs"));
            Add<UIResearchMenuItem>(Get<Transform>(menu, "_researchItemsContainer"), "Item");
            Add<UIStuffRow>(Get<Transform>(menu, "_costRowContainer"), "CostRow");
            return menu;
        }

        private static UISettingsMenu BuildSettingsMenu(Transform ui)
        {
            var menu = Add<UISettingsMenu>(ui, "SettingsMenu");
            Set(menu, "_optionsCategories", new[] { "term.settings.category.audio", "term.settings.category.video", "term.settings.category.game" }
                .Select(AssetLoader.Get<UITerm>));
            TabTemplate(Get<UISliderTabs>(menu, "_uiSliderTabs"));
            foreach (var volume in new[] { "term.settings.mastervolume", "term.settings.musicvolume", "term.settings.sfxvolume" })
            {
                var slider = Get<Slider>(SettingRow<UISliderSettingRow>(menu, volume), "_valueSlider");
                slider.maxValue = 10f;
                slider.wholeNumbers = true;
            }
            SettingRow<UIDropdownSettingsRow>(menu, "term.settings.windowresolution");
            ToggleRow(menu, "term.settings.windowmode", "term.windowmode.fullscreen", "term.windowmode.borderless", "term.windowmode.windowed");
            ToggleRow(menu, "term.settings.fpslimit", "term.fps30", "term.fps60");
            ToggleRow(menu, "term.settings.vsync", "term.on", "term.off");
            ToggleRow(menu, "term.settings.language", "term.language.english", "term.language.french");
            ToggleRow(menu, "term.settings.sharingdata", "term.on", "term.off");
            var resetRow = SettingRow<UIButtonSettingsRow>(menu, "term.settings.resetprogress");
            Add<Button>(resetRow.transform, "Button").onClick.AddListener(menu.OnResetProgressClick);
            return menu;
        }

        private static T SettingRow<T>(UISettingsMenu menu, string setting) where T : UIBaseSettingRow
        {
            var row = Add<T>(menu.transform, setting);
            Set(row, "Setting", AssetLoader.Get(setting));
            return row;
        }

        // The options' order is the setting's stored value.
        private static void ToggleRow(UISettingsMenu menu, string setting, params string[] options)
        {
            var row = SettingRow<UIToggleSettingRow>(menu, setting);
            Set(row, "_optionsCategories", options.Select(AssetLoader.Get<UITerm>));
            TabTemplate(Get<UISliderTabs>(row, "_uiSliderTabs"));
        }

        private static void TabTemplate(UISliderTabs tabs)
        {
            var tab = Add<UISliderTabsElement>(Get<Transform>(tabs, "_elementsContainer"), "Tab");
            Add<Button>(tab.transform, "Button").onClick.AddPersistentListener(tab, nameof(UISliderTabsElement.OnClick));
        }

        private static UIGameSpeedBar BuildGameSpeedBar(Transform ui)
        {
            var bar = Add<UIGameSpeedBar>(ui, "GameSpeedBar");
            Set(bar, "_dataStorage", AssetLoader.Get("DataStorage"));
            TabTemplate(Get<UISliderTabs>(bar, "_sliderTabs"));
            return bar;
        }

        private static void AlertButtons(UIAlert alert)
        {
            Add<Button>(alert.transform, "AcceptButton").onClick.AddListener(alert.OnAcceptClick);
            Add<Button>(alert.transform, "DeclineButton").onClick.AddListener(alert.OnDeclineClick);
        }
    }
}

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

            var functionButtons = Add<FunctionButtonsPanel>(ui, "FunctionButtonsPanel");
            Set(functionButtons, "_unlockResearchQuest", AssetLoader.Get("quest.start"));
            Get<Button>(functionButtons, "_researchButton").onClick.AddListener(functionButtons.OpenResearchWindow);
            Set(uiManager, "_panels", new List<UIManager.PanelEntity>
            {
                new UIManager.PanelEntity { PanelType = PanelType.FunctionButtonsPanel, Panel = functionButtons },
            });
            return uiManager;
        }

        private static UIResearchMenu BuildResearchMenu(Transform ui)
        {
            var menu = Add<UIResearchMenu>(ui, "ResearchMenu");
            Set(menu, "_graphData", AssetLoader.Get("GraphData"));
            Set(menu, "_costTargetLocation", AssetLoader.Get("location.master"));
            Set(menu, "_categories", new[] { "term.researchcategory.constructions", "term.researchcategory.upgrades" }.Select(AssetLoader.Get<UITerm>));
            Add<UISliderTabsElement>(Get<Transform>(Get<UISliderTabs>(menu, "_uiSliderTabs"), "_elementsContainer"), "Tab");
            Add<UIResearchMenuItem>(Get<Transform>(menu, "_researchItemsContainer"), "Item");
            Add<UIStuffRow>(Get<Transform>(menu, "_costRowContainer"), "CostRow");
            return menu;
        }

        private static UISettingsMenu BuildSettingsMenu(Transform ui)
        {
            var menu = Add<UISettingsMenu>(ui, "SettingsMenu");
            Set(menu, "_optionsCategories", new[] { "term.settings.category.audio", "term.settings.category.video", "term.settings.category.game" }
                .Select(AssetLoader.Get<UITerm>));
            return menu;
        }
    }
}

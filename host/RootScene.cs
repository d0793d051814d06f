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
    /// <summary>
    /// Builds the scene `_root` in code: a GameManager object with camera, input, audio, settings
    /// and localization managers under it and the UI canvas, then hands GameManager a reference to
    /// each manager and to three data assets.
    /// </summary>
    public static class RootScene
    {
        /// <summary>
        /// The managers are created first and stored on GameManager only at the end, so every field
        /// set on it points at an object built in this method.
        /// </summary>
        public static void Build()
        {
            var gameManager = Go("GameManager").AddComponent<GameManager>();
            var root = gameManager.transform;

            var cameraManager = Add<CameraManager>(root, "CameraManager");
            var mainCamera = Go("Main Camera", cameraManager.transform);
            mainCamera.AddComponent<CinemachineBrain>();
            Set(cameraManager, "_mainCamera", mainCamera.AddComponent<Camera>());
            // GetComponentInChildren looks for a virtual camera already under CameraManager and
            // the confiner is added to that camera's object; with none there it returns null and
            // .gameObject throws.
            Set(cameraManager, "_confiner", cameraManager.GetComponentInChildren<CinemachineVirtualCamera>().gameObject.AddComponent<CinemachineConfiner>());
            // The virtual camera's orthographic size 24 is the value the intro curve below ends
            // at.
            Get<CinemachineVirtualCamera>(cameraManager, "_vCam").m_Lens.OrthographicSize = 24f;
            // The curve runs from size 60 at time 0 to 24 at time 1.
            Set(cameraManager, "_introSizeCurve", new AnimationCurve(new Keyframe(0f, 60f), new Keyframe(1f, 24f)));

            // HostInput.Action sends its On{Action} messages to the gameObject of the InputManager
            // the ServiceLocator returns, so when it returns this one the messages land on this
            // object, where PlayerInput and InputManager sit together.
            var inputObject = Go("InputManager", root);
            inputObject.AddComponent<PlayerInput>();
            inputObject.AddComponent<InputSystemUIInputModule>();
            var inputManager = inputObject.AddComponent<InputManager>();
            // HostInput.Pointer builds its PointerEventData from EventSystem.current, and this is
            // the only EventSystem the scene adds.
            Go("EventSystem", root).AddComponent<EventSystem>();

            var audioManager = Add<AudioManager>(root, "AudioManager");
            // The mixer is a new object named Mixer, not a loaded asset.
            Set(audioManager, "_mixer", new AudioMixer { name = "Mixer" });
            Set(audioManager, "_storage", AssetLoader.Get("AudioClipStorage"));
            // Get<AudioClip> casts the loaded asset, so each music file must declare type
            // UnityEngine.AudioClip; AssetLoader then makes a silent mono clip of length × 1000
            // samples, e.g. a length of 120 gives 120000 samples at 1000 Hz.
            Set(audioManager, "_musicPlaylist", new[] { AssetLoader.Get<AudioClip>("music.theme1"), AssetLoader.Get<AudioClip>("music.theme2") });
            // The audio source template is left inactive.
            Get<AudioSource>(audioManager, "_audioSourceProto").gameObject.SetActive(false);

            var settingsManager = Add<SettingsManager>(root, "SettingsManager");
            // Each SETTINGS pair puts the setting asset of that name into the named
            // SettingsManager field.
            foreach (var (field, asset) in SETTINGS) Set(settingsManager, field, AssetLoader.Get(asset));

            var localizationManager = Add<LocalizationManager>(root, "LocalizationManager");
            var uiManager = BuildUI(root, localizationManager);

            Set(gameManager, "_cameraManager", cameraManager);
            Set(gameManager, "_inputManager", inputManager);
            Set(gameManager, "_uiManager", uiManager);
            Set(gameManager, "_audioManager", audioManager);
            Set(gameManager, "_settingsManager", settingsManager);
            Set(gameManager, "_localizationManager", localizationManager);
            // These are the same loaded objects other builders fetch by name, since
            // AssetLoader.Get returns one object per name until LoadAll runs again.
            Set(gameManager, "_dataStorage", AssetLoader.Get("DataStorage"));
            Set(gameManager, "_graphData", AssetLoader.Get("GraphData"));
            Set(gameManager, "_backtraceConfig", AssetLoader.Get("BacktraceConfiguration"));
        }

        /// <summary>
        /// SettingsManager field names paired with setting asset names; all nine names also name
        /// rows in BuildSettingsMenu, so the manager and each row hold the same asset object.
        /// </summary>
        private static readonly (string, string)[] SETTINGS =
        {
            ("_audioMasterVolume", "term.settings.mastervolume"), ("_audioMusicVolume", "term.settings.musicvolume"),
            ("_audioSFXVolume", "term.settings.sfxvolume"), ("_videoWindowResolution", "term.settings.windowresolution"),
            ("_videoWindowMode", "term.settings.windowmode"), ("_videoFPSLimit", "term.settings.fpslimit"),
            ("_videoVSync", "term.settings.vsync"), ("_language", "term.settings.language"), ("_sharingData", "term.settings.sharingdata"),
        };

        /// <summary>
        /// The canvas holds the UIManager; windows and panels are built under it and registered in
        /// UIManager's _windows and _panels lists.
        /// </summary>
        private static UIManager BuildUI(Transform root, LocalizationManager localizationManager)
        {
            var canvas = Go("Canvas", root, true);
            canvas.AddComponent<Canvas>();
            var uiManager = canvas.AddComponent<UIManager>();
            // The end message is stored on UIManager before Wire(uiManager) runs; the loading
            // screen, logo screens and alert are read back from UIManager only after it.
            BuildEndGameMessage(canvas.transform, uiManager);
            Wire(uiManager);
            Get<GameObject>(uiManager, "_loadingScreen").SetActive(false);
            Get<GameObject>(uiManager, "_publisherLogoScreen").SetActive(false);
            Get<GameObject>(uiManager, "_developerLogoScreen").SetActive(false);
            Get<UIAlert>(uiManager, "_alert").gameObject.SetActive(false);
            // The alert's accept and decline buttons are added after the alert object is made
            // inactive.
            AlertButtons(Get<UIAlert>(uiManager, "_alert"));
            var ui = canvas.transform;

            var startPlay = Add<UIStartPlayWindow>(ui, "StartPlayWindow");
            var pauseMenu = Add<UIPauseMenu>(ui, "PauseMenu");
            var settingsMenu = BuildSettingsMenu(ui);
            var credits = Add<UICreditsWindow>(ui, "CreditsWindow");
            var demoEnd = Add<UIDemoEndWindow>(ui, "DemoEndWindow");
            Add<Button>(demoEnd.transform, "SteamButton").onClick.AddListener(demoEnd.OpenSteam);
            Add<Button>(demoEnd.transform, "DiscordButton").onClick.AddListener(demoEnd.OpenDiscord);
            var buildMenu = BuildBuildMenu(ui);
            var researchMenu = BuildResearchMenu(ui);
            var inspector = BuildInspector(ui, localizationManager);
            // Each WindowType is paired with the window built for it; the same eight windows are
            // made inactive just below.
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

            // This builder also adds the social and pause buttons, so those exist before the
            // panels list is made.
            var titleBar = BuildMissionAndSocialUI(ui, uiManager);
            var functionButtons = Add<FunctionButtonsPanel>(ui, "FunctionButtonsPanel");
            Set(functionButtons, "_unlockResearchQuest", AssetLoader.Get("quest.start"));
            Get<Button>(functionButtons, "_researchButton").onClick.AddListener(functionButtons.OpenResearchWindow);
            // Five panels, three of them built inline here.
            Set(uiManager, "_panels", new List<UIManager.PanelEntity>
            {
                new UIManager.PanelEntity { PanelType = PanelType.FunctionButtonsPanel, Panel = functionButtons },
                new UIManager.PanelEntity { PanelType = PanelType.GameSpeedBar, Panel = BuildGameSpeedBar(ui) },
                new UIManager.PanelEntity { PanelType = PanelType.MissionTitleBar, Panel = titleBar },
                new UIManager.PanelEntity { PanelType = PanelType.ResourcesPanel, Panel = BuildResourcesPanel(ui) },
                new UIManager.PanelEntity { PanelType = PanelType.QuestPanel, Panel = BuildQuestPanel(ui, localizationManager) },
            });
            return uiManager;
        }

        // The quest panel: one tracker template (name, description, location row, objective row template) that the panel
        // clones per arc; descriptions highlight the terms they name through the localization manager.
        private static UIQuestPanel BuildQuestPanel(Transform ui, LocalizationManager localizationManager)
        {
            var panel = Add<UIQuestPanel>(ui, "QuestPanel");
            var quest = Go("Quest", panel.transform, true);
            quest.AddComponent<UIAnimation>();
            var tracker = quest.AddComponent<UIQuestPanelQuest>();
            var location = Go("Location", quest.transform, true);
            Set(tracker, "_locationObj", location);
            Set(tracker, "_locationLocalize", LocalizedText(location.transform, "Text"));
            Wire(tracker);
            // One callback object, naming HighlightTermsInText on the localization manager, is
            // shared by the tracker's description and the objective row's description.
            var highlight = new I2.Loc.EventCallback { Target = localizationManager, MethodName = "HighlightTermsInText" };
            Get<I2.Loc.Localize>(tracker, "_descriptionTextLoc").LocalizeCallBack = highlight;

            // The objective row template sits in the tracker's own objectives container and gets
            // its description text, a parameters manager and the default and complete colours.
            var objective = Go("Objective", Get<Transform>(tracker, "_questObjectivesContainer"), true).AddComponent<UIQuestPanelQuestObjective>();
            var description = LocalizedText(objective.transform, "Description");
            description.LocalizeCallBack = highlight;
            Set(objective, "_descriptionLoc", description);
            Set(objective, "_descriptionLocParamsManager", description.gameObject.AddComponent<I2.Loc.LocalizationParamsManager>());
            // The TextMeshProUGUI is on the same object as the Localize, so GetComponent reaches
            // it.
            Set(objective, "_description", description.GetComponent<TextMeshProUGUI>());
            Set(objective, "_defaultColor", Color.white);
            Set(objective, "_completeColor", ColorHelper.ObjectiveColor);
            Wire(objective);
            return panel;
        }

        // The end message: one text with its Localize and the parameters (the statistic) it fills in.
        private static void BuildEndGameMessage(Transform ui, UIManager uiManager)
        {
            var localize = LocalizedText(ui, "EndGameMessage");
            var message = localize.gameObject.AddComponent<UIEndGameMessage>();
            Set(message, "_localize", localize);
            Set(message, "_localizationParamsManager", localize.gameObject.AddComponent<I2.Loc.LocalizationParamsManager>());
            Set(uiManager, "_endGameMessage", message);
        }

        /// <summary>
        /// Makes one child object with a TextMeshProUGUI and a Localize and returns the Localize;
        /// callers reach the text through its object.
        /// </summary>
        private static I2.Loc.Localize LocalizedText(Transform parent, string name)
        {
            var text = Go(name, parent, true);
            text.AddComponent<TextMeshProUGUI>();
            return text.AddComponent<I2.Loc.Localize>();
        }

        // The resource bar: one stuff row template that the panel clones per resource.
        private static UIResourcesPanel BuildResourcesPanel(Transform ui)
        {
            // The panel reads GraphData and DataStorage and gets one UIStuffRow child named Row as
            // its template.
            var panel = Add<UIResourcesPanel>(ui, "ResourcesPanel");
            Set(panel, "_graphData", AssetLoader.Get("GraphData"));
            Set(panel, "_dataStorage", AssetLoader.Get("DataStorage"));
            Add<UIStuffRow>(panel.transform, "Row");
            return panel;
        }

        // The social buttons, the pause button and the mission title bar.
        private static UIMissionTitleBar BuildMissionAndSocialUI(Transform ui, UIManager uiManager)
        {
            // The social buttons go under UIManager's existing _socialButtonsPanel object and call
            // UIManager's open handlers; the pause button sits directly on the canvas.
            var social = Get<GameObject>(uiManager, "_socialButtonsPanel").transform;
            Add<Button>(social, "DiscordButton").onClick.AddListener(uiManager.OpenDiscord);
            Add<Button>(social, "TwitterButton").onClick.AddListener(uiManager.OpenTwitter);
            Add<Button>(social, "SteamButton").onClick.AddListener(uiManager.OpenSteam);
            Add<Button>(ui, "PauseButton").onClick.AddListener(uiManager.OpenPauseMenu);

            var titleBar = Add<UIMissionTitleBar>(ui, "MissionTitleBar");
            Set(titleBar, "_graphData", AssetLoader.Get("GraphData"));
            // The title bar's back button is read from its field and calls OnBackButtonClick.
            Get<Button>(titleBar, "_backButton").onClick.AddListener(titleBar.OnBackButtonClick);
            return titleBar;
        }

        private static UIResearchMenu BuildResearchMenu(Transform ui)
        {
            var menu = Add<UIResearchMenu>(ui, "ResearchMenu");
            Set(menu, "_graphData", AssetLoader.Get("GraphData"));
            // _costTargetLocation gets the location.master asset, the same object GameScene pairs
            // with the master bounds.
            Set(menu, "_costTargetLocation", AssetLoader.Get("location.master"));
            // Select is lazy: what is passed is a query that calls AssetLoader.Get each time it is
            // enumerated, giving the same two UITerm objects unless LoadAll has replaced the set
            // in between.
            Set(menu, "_categories", new[] { "term.researchcategory.constructions", "term.researchcategory.upgrades" }.Select(AssetLoader.Get<UITerm>));
            Tabs(Get<UISliderTabs>(menu, "_uiSliderTabs"));
            Add<UIResearchMenuItem>(Get<Transform>(menu, "_researchItemsContainer"), "Item");
            Add<UIStuffRow>(Get<Transform>(menu, "_costRowContainer"), "CostRow");
            return menu;
        }

        private static UIBuildMenu BuildBuildMenu(Transform ui)
        {
            var graphData = AssetLoader.Get("GraphData");
            var menu = Add<UIBuildMenu>(ui, "BuildMenu");
            Set(menu, "_graphData", graphData);
            Tabs(Get<UISliderTabs>(menu, "_uiSliderTabs"));
            // One chain button per construction in DataStorage whose IsGameplayNode is false,
            // named by its ID; each gets an Image as its button's target graphic and a listener to
            // Click.
            foreach (var construction in AssetLoader.Get<DataStorage>("DataStorage").Constructions.Where(i => !i.IsGameplayNode))
            {
                var chainButton = Add<UIBuildMenuChainButton>(Get<Transform>(menu, "_chainButtonsRoot"), construction.ID);
                Set(chainButton, "TargetConfig", construction);
                var button = Get<Button>(chainButton, "_btn");
                button.targetGraphic = button.gameObject.AddComponent<Image>();
                button.onClick.AddPersistentListener(chainButton.Click);
            }

            // The schema viewer gets one arrow template and one row holding a build button
            // template, whose switcher child has its own Button calling OnClick.
            var schema = Get<UIBuildMenuSchema>(menu, "_schemaViewer");
            Set(schema, "_graphData", graphData);
            Go("Arrow", Get<Transform>(schema, "_arrowsContainer"), true);
            var buildButton = Add<UIBuildMenuButton>(Go("Row", Get<Transform>(schema, "_rowsContainer"), true).transform, "BuildButton");
            Set(buildButton, "_graphData", graphData);
            Get<Button>(buildButton, "_button").onClick.AddPersistentListener(buildButton.OnClick);
            var switcher = Add<UIBuildMenuButtonSwitcherButton>(Get<Transform>(buildButton, "_switcherParent"), "Switcher");
            switcher.gameObject.AddComponent<Button>().onClick.AddPersistentListener(switcher.OnClick);

            // The cost and maintenance containers each get a UIStuffRow template; the recipes row
            // gets input and output stuff templates through StuffTemplates.
            Add<UIStuffRow>(Get<Transform>(menu, "_costRowContainer"), "Row");
            Add<UIStuffRow>(Get<Transform>(menu, "_maintenanceRowContainer"), "Row");
            StuffTemplates(Add<UIRecipesRow>(Get<Transform>(menu, "_recipesRowContainer"), "Row"));
            return menu;
        }

        /// <summary>
        /// Seven widgets, each built under the inspector with the row, tab or element templates it
        /// uses, then listed in _widgets in that order.
        /// </summary>
        private static UIInspector BuildInspector(Transform ui, LocalizationManager localizationManager)
        {
            var graphData = AssetLoader.Get("GraphData");
            var inspector = Add<UIInspector>(ui, "Inspector");
            var root = inspector.transform;
            var nodeStorage = Add<UINodeStorageWidget>(root, "NodeStorageWidget");
            Add<UIStuffRow>(Get<Transform>(nodeStorage, "_inStuffContainer"), "Row");
            Add<UIStuffRow>(Get<Transform>(nodeStorage, "_outStuffContainer"), "Row");
            var storage = Add<UIStorageInspectorWidget>(root, "StorageInspectorWidget");
            Set(storage, "_graphData", graphData);
            Tabs(Get<UISliderTabs>(storage, "_uiSliderTabs"));
            var category = Add<UIStorageInspectorWidgetCategoryElement>(Get<Transform>(storage, "_tiersContainer"), "Category");
            // nameof yields the method name as a string checked at compile time, so renaming
            // ReplaceSuffixByLocale keeps this callback in step.
            Get<I2.Loc.Localize>(category, "_locCategory").LocalizeCallBack =
                new I2.Loc.EventCallback { Target = localizationManager, MethodName = nameof(LocalizationManager.ReplaceSuffixByLocale) };
            Add<UIStuffRow>(category.StuffsContainer, "Row");
            var recipes = Add<UIRecipeInspectorWidget>(root, "RecipeInspectorWidget");
            StuffTemplates(Add<UIRecipesRow>(Get<Transform>(recipes, "_recipesContainer"), "Row"));
            var maintenance = Add<UIMaintenanceInspectorWidget>(root, "MaintenanceInspectorWidget");
            Set(maintenance, "_graphData", graphData);
            // The maintenance widget's recipes row is read from its field, so only its stuff
            // templates are added.
            StuffTemplates(Get<UIRecipesRow>(maintenance, "_recipesRow"));
            var warning = Add<UIWarningInspectorWidget>(root, "WarningInspectorWidget");
            Set(warning, "_localize", Get<TextMeshProUGUI>(warning, "_textField").gameObject.AddComponent<I2.Loc.Localize>());
            var topButtons = Add<UITopButtonsInspectorWidget>(root, "TopButtonsInspectorWidget");
            Add<UITopButtonsInspectorWidgetElement>(Get<Transform>(topButtons, "_buttonsContainer"), "Button");
            var toggles = Add<UITogglesInspectorWidget>(root, "TogglesInspectorWidget");
            var toggle = Add<UITogglesInspectorWidgetElement>(Get<Transform>(toggles, "_togglesContainer"), "Toggle");
            // term.on and term.off are the same UITerm objects the vsync and sharing data rows
            // use.
            Set(toggle, "_onTerm", AssetLoader.Get("term.on"));
            Set(toggle, "_offTerm", AssetLoader.Get("term.off"));
            Tabs(Get<UISliderTabs>(toggle, "_sliderTabs"));
            Set(inspector, "_widgets", new UIBaseInspectorWidget[] { nodeStorage, storage, recipes, maintenance, warning, topButtons, toggles });
            return inspector;
        }

        /// <summary>
        /// Adds one tab template under the tabs' elements container, with a Button that calls the
        /// tab's OnClick.
        /// </summary>
        private static void Tabs(UISliderTabs tabs)
        {
            var tab = Add<UISliderTabsElement>(Get<Transform>(tabs, "_elementsContainer"), "Tab");
            tab.gameObject.AddComponent<Button>().onClick.AddPersistentListener(tab.OnClick);
        }

        /// <summary>
        /// One UIStuffShort template in each of the row's input and output containers.
        /// </summary>
        private static void StuffTemplates(UIRecipesRow row)
        {
            Add<UIStuffShort>(Get<Transform>(row, "_inputStuffContainer"), "Stuff");
            Add<UIStuffShort>(Get<Transform>(row, "_outputStuffContainer"), "Stuff");
        }

        /// <summary>
        /// Ten rows, each named after its setting asset: three volume sliders, a resolution
        /// dropdown, five toggle rows and a reset progress row with its button.
        /// </summary>
        private static UISettingsMenu BuildSettingsMenu(Transform ui)
        {
            var menu = Add<UISettingsMenu>(ui, "SettingsMenu");
            Set(menu, "_optionsCategories", new[] { "term.settings.category.audio", "term.settings.category.video", "term.settings.category.game" }
                .Select(AssetLoader.Get<UITerm>));
            Tabs(Get<UISliderTabs>(menu, "_uiSliderTabs"));
            foreach (var volume in new[] { "term.settings.mastervolume", "term.settings.musicvolume", "term.settings.sfxvolume" })
            {
                var slider = Get<Slider>(SettingRow<UISliderSettingRow>(menu, volume), "_valueSlider");
                // With Slider's default minimum of 0 and whole numbers on, each volume slider
                // takes the eleven values 0 to 10.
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
            // The row object is named after the setting, and its Setting field gets the asset of
            // that name.
            var row = Add<T>(menu.transform, setting);
            Set(row, "Setting", AssetLoader.Get(setting));
            return row;
        }

        // The options' order is the setting's stored value.
        private static void ToggleRow(UISettingsMenu menu, string setting, params string[] options)
        {
            // The options go in as a lazy Select, like the menu's categories.
            var row = SettingRow<UIToggleSettingRow>(menu, setting);
            Set(row, "_optionsCategories", options.Select(AssetLoader.Get<UITerm>));
            Tabs(Get<UISliderTabs>(row, "_uiSliderTabs"));
        }

        private static UIGameSpeedBar BuildGameSpeedBar(Transform ui)
        {
            // The speed bar reads DataStorage and gets a tab template.
            var bar = Add<UIGameSpeedBar>(ui, "GameSpeedBar");
            Set(bar, "_dataStorage", AssetLoader.Get("DataStorage"));
            Tabs(Get<UISliderTabs>(bar, "_sliderTabs"));
            return bar;
        }

        private static void AlertButtons(UIAlert alert)
        {
            // Accept and decline buttons under the alert call its OnAcceptClick and
            // OnDeclineClick.
            Add<Button>(alert.transform, "AcceptButton").onClick.AddListener(alert.OnAcceptClick);
            Add<Button>(alert.transform, "DeclineButton").onClick.AddListener(alert.OnDeclineClick);
        }
    }
}

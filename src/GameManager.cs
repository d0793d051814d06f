/*
 * Boots the game from a persistent singleton, handles reloads, game speed and quitting. Init
 * configures JSON defaults, registers each manager with the ServiceLocator, backs up the save and
 * then runs FirstLoad. FirstLoad and Reload each build a nested QueueCommand chain that blocks
 * input, loads data and the "game" scene, and initialises the graph manager and camera.
 * SetGameSpeed stores the last two speeds in a static reactive pair so that a pause request can
 * toggle.
 */
using System;
using Backtrace.Unity.Model;
using Cinemachine;
using DG.Tweening;
using Newtonsoft.Json;
using CALLENEX.Audio;
using CALLENEX.Data;
using CALLENEX.Extensions;
using CALLENEX.Services;
using CALLENEX.UI;
using Tokyo;
using Tokyo.Command;
using Tokyo.Fader;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering;

public class GameManager : MBSingletonDD<GameManager>
{
    [SerializeField] private CameraManager _cameraManager = default;
    [SerializeField] private InputManager _inputManager = default;
    [SerializeField] private UIManager _uiManager = default;
    [SerializeField] private AudioManager _audioManager = default;
    [SerializeField] private SettingsManager _settingsManager = default;
    [SerializeField] private LocalizationManager _localizationManager = default;

    [Space, SerializeField] private DataStorage _dataStorage = default;
    [SerializeField] private GraphData _graphData = default;

    [Space, SerializeField] private BacktraceConfiguration _backtraceConfig = default;
    /// <summary>
    /// These three are constructed in Init rather than assigned in the inspector.
    /// </summary>
    private AchievementsManager _achievementsManager = default;
    private AnalyticsManager _analyticsManager = default;
    private CrashHandlerManager _crashHandlerManager = default;

    /// <summary>
    /// Holds (previous, current) speed. It stays null until the first SetGameSpeed call creates it
    /// at (1x, 1x).
    /// </summary>
    public static ReactiveProperty<(GameSpeedStatusType, GameSpeedStatusType)> CurrentSpeedStatus { get; private set; }

    private void Start()
    {
        Debug.Log($"[CALLENEX] Game Version: {Application.version}");
        Init();
    }

    private void Init()
    {
        // Set before any service starts, so every later JsonConvert call uses indented output and
        // skips null and default values.
        var jsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };
        JsonConvert.DefaultSettings = () => jsonSettings;

        // The locator must be initialised before any Register call.
        ServiceLocator.Init();
        ServiceLocator.Current.Register(_localizationManager.Init());
        ServiceLocator.Current.Register(_cameraManager);
        ServiceLocator.Current.Register(_audioManager.Init());
        ServiceLocator.Current.Register(_uiManager);
        // Camera and UI managers are passed in here, so they are registered first.
        ServiceLocator.Current.Register(_inputManager.Init(_cameraManager, _uiManager));

        _analyticsManager = new AnalyticsManager();
        _crashHandlerManager = new CrashHandlerManager();
        ServiceLocator.Current.Register(_analyticsManager);
        ServiceLocator.Current.Register(_crashHandlerManager);
        // The settings manager is given the audio and analytics managers, so the analytics manager
        // has to exist before this call.
        ServiceLocator.Current.Register(_settingsManager.Init(_audioManager, _analyticsManager));

        _achievementsManager = new AchievementsManager().Init(_dataStorage);
        ServiceLocator.Current.Register(_achievementsManager);

        // Backs up the save before FirstLoad queues LoadDataCommand.
        SaveManager.BackupSave();
        FirstLoad();
    }

    private void FirstLoad()
    {
        // Shared by both branches of LoadIntroIfRequiredCommand, which takes the intro queue first
        // and a plain fade second. It fades over 3 seconds.
        var fadeConfig = new FadeConfig(1f, 0f, 3f)
        {
            FaderColor = ColorHelper.GridBackgroundColor
        };
        
        // Input stays blocked from the first step until SetInputBlockCommand(false) near the end
        // of the queue. Cached achievements are unlocked in the complete handler.
        new QueueCommand()
            .Add(new SetInputBlockCommand(true))
            .Add(
                new TokyoFadeCommand(
                    new FadeConfig(1f, 1f, 0.15f)
                    {
                        FaderColor = ColorHelper.GridBackgroundColor
                    }))
            .Add(
                new QueueCommand()
                    .Add(new ShowLogoScreenCommand(_uiManager, true))
                    .Add(new DelayCommand(0.5f))
                    .Add(new ShowLogoScreenCommand(_uiManager, false))
                    .Add(new DelayCommand(0.5f)))
            .Add(new LoadDataCommand(_dataStorage, _graphData))
            .Add(new AsyncLoadSceneCommand("game"))
            .Add(new SetActiveSceneCommand("game"))
            .Add(new InitGraphManagerCommand(_uiManager, _achievementsManager, _analyticsManager))
            .Add(new SwitchToMissionZoneCommand(_cameraManager))
            .Add(new PlayMusicCommand())
            .Add(
                new LoadIntroIfRequiredCommand(
                    new QueueCommand()
                    .Add(new PreIntroCommand(_cameraManager, _uiManager))
                    .Add(new TokyoFadeCommand(fadeConfig))
                    .Add(new DelayCommand(1f))
                    .Add(new ShowStartPlayWindowCommand())
                    .Add(new InitAnalyticsManagersCommand(_analyticsManager, _crashHandlerManager, _backtraceConfig))
                    .Add(new IntroCommand(_cameraManager, _uiManager)),
                    new TokyoFadeCommand(fadeConfig)))
                    
            .Add(new SetInputBlockCommand(false))
            .Add(new ShowStartPlayWindowCommand())
            .Add(new InitAnalyticsManagersCommand(_analyticsManager, _crashHandlerManager, _backtraceConfig))
            .AddCompleteHandler(unused => _achievementsManager.UnlockCachedAchievements())
            .Execute();
    }
    
    public void Reload()
    {
        Debug.Log($"[CALLENEX] Start reload game");
        // The graph manager is disposed before "game" is unloaded, and "_root" is made active so
        // "game" is not the active scene while it unloads. The graph lock is released as the last
        // step.
        new QueueCommand()
            .Add(new SetInputBlockCommand(true))
            .Add(new ShowLoadingScreenWithFadeCommand(_uiManager, true))
            .Add(new DisposeGraphManagerCommand())
            .Add(new SetActiveSceneCommand("_root"))
            .Add(new UnloadSceneCommand("game"))
            .Add(new AsyncLoadSceneCommand("game"))
            .Add(new SetActiveSceneCommand("game"))
            .Add(new InitGraphManagerCommand(_uiManager, _achievementsManager, _analyticsManager))
            .Add(new SwitchToMissionZoneCommand(_cameraManager))
            .Add(new ShowLoadingScreenWithFadeCommand(_uiManager, false))
            .Add(new SetInputBlockCommand(false))
            .Add(new SetGraphLockCommand(false))
            .AddCompleteHandler(unused => Debug.Log($"[CALLENEX] Complete reload game"))
            .Execute();
    }

    public static void SetGameSpeed(GameSpeedStatusType speedStatusType)
    {
        if (CurrentSpeedStatus == null)
            CurrentSpeedStatus =
                new ReactiveProperty<(GameSpeedStatusType, GameSpeedStatusType)>(
                    (DataManager.GameSpeedStatuses.Speed1x, DataManager.GameSpeedStatuses.Speed1x));
        
        // Pause acts as a toggle. If the current speed is not Pause, the game pauses. Otherwise it
        // resumes the previous speed. For example, (1x, 2x) plus Pause gives (2x, Pause), and a
        // second Pause resolves to 2x, giving (Pause, 2x).
        if (speedStatusType == DataManager.GameSpeedStatuses.Pause)
        {
           speedStatusType = CurrentSpeedStatus.Value.Item2 != DataManager.GameSpeedStatuses.Pause 
               ? DataManager.GameSpeedStatuses.Pause 
               : CurrentSpeedStatus.Value.Item1;
        }
        
        // Requesting the current speed changes nothing and emits no update.
        if (speedStatusType == CurrentSpeedStatus.Value.Item2) return;
        
        // A null status leaves Time.timeScale as it is, but it is still recorded as the current
        // speed.
        Time.timeScale =
            speedStatusType == null ? Time.timeScale : speedStatusType.SpeedRatio;
        CurrentSpeedStatus.Value = (CurrentSpeedStatus.Value.Item2, speedStatusType);
    }

    public void Quit()
    {
        // The game quits at once when there is no available content or the content hides the demo
        // end window. Otherwise it opens DemoEndWindow with CompleteQuit as its event callback.
        if (!DataManager.DataStorage.AvailableContent ||
            DataManager.DataStorage.AvailableContent && DataManager.DataStorage.AvailableContent.IsHideDemoEndWindow)
        {
            CompleteQuit();
            return;
        }
        _uiManager.OpenWindow(WindowType.DemoEndWindow, windowEvents: new UIWindowEvents(CompleteQuit));
    }

    private void CompleteQuit()
    {
        Application.Quit();
    }
}

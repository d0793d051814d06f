/*
 * Central UI service. It holds the scene's windows and panels keyed by type, opens and closes
 * windows through a command queue, and toggles screen-wide elements such as the loading and logo
 * screens, the version label and the social links. OpenWindow locks graph changes for
 * parameterless or global-lock windows, and every close unlocks them. The window that counts as
 * current is whatever SetCurrentWindow last stored. Init shows every panel; Dispose closes the
 * current window and hides the panels.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Quests;
using CALLENEX.UI;
using Tokyo.Command;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour, IMPTService
{
    [SerializeField] private CanvasGroup _masterCanvasGroup = null;

    [SerializeField] private List<WindowEntity> _windows = new List<WindowEntity>();
    [SerializeField] private List<PanelEntity> _panels = new List<PanelEntity>();

    [SerializeField] private UIAlert _alert;

    [SerializeField] private GameObject _socialButtonsPanel = null;

    [SerializeField] private UIEndGameMessage _endGameMessage = null;

    [SerializeField][Space] private GameObject _loadingScreen = null;
    [SerializeField] private GameObject _publisherLogoScreen = null;
    [SerializeField] private GameObject _developerLogoScreen = null;

    [SerializeField][Space] private TMPro.TextMeshProUGUI _versionText = null;

    /// <summary>
    /// Holds the open and close commands. While it still holds commands, a new open request is only
    /// appended, not executed.
    /// </summary>
    private readonly QueueCommand _openCloseQueue = new QueueCommand();

    private UIBaseWindow _currentWindow = null;
    /// <summary>
    /// ShowAllUI sets this alpha to exactly 1 or 0.
    /// </summary>
    public bool IsShownRootUI => _masterCanvasGroup.alpha > 0f;
    public bool HasOpenedWindow => _currentWindow != null;

    public void Init()
    {
        SetVersion();

        // setup all panels
        foreach (var panel in _panels)
        {
            panel.Panel.Show();
        }

        ShowEndGameMessage(false);
        ShowSocialButtonPanel();
    }

    public void Dispose()
    {
        CloseCurrentWindow();

        foreach (var panel in _panels)
        {
            panel.Panel.Hide();
        }
    }

    private void SetVersion()
    {
        // With content data, the label is the content prefix, an underscore, then v and
        // Application.version; without content data it is only v and the version.
        string devPrefix = DataManager.DataStorage.AvailableContent != null ?
            DataManager.DataStorage.AvailableContent.ShowedPrefix + "_" : "";
        _versionText.text = $"{devPrefix}v{Application.version}";
    }

    public void OpenWindow(WindowType windowType, UIBaseWindowParams windowParams = null,
        UIWindowEvents windowEvents = null)
    {
        // A window that disables closing blocks every open request, since opening another window
        // would close it.
        if (_currentWindow != null && _currentWindow.IsDisabledClosing) return;
        
        // Null params count as a global lock, so plain OpenWindow calls such as the build or pause
        // menu lock graph changes.
        if (windowParams == null || windowParams.isGlobalLock)
        {
            GraphManager.LockChanges(true);
        }

        UIBaseWindow destinationWindow = GetWindowByType(windowType);
        List<ICommand> commandsList = _openCloseQueue.GetCommandsList();
        
        if (commandsList.Count == 0)  
        {
            if (_currentWindow == null)
            {
                _openCloseQueue.Add(new UIOpenWindowCommand(destinationWindow, windowParams, windowEvents));
                _openCloseQueue.Execute();
            }
            else if (_currentWindow == destinationWindow && windowType != WindowType.Inspector)
            {
                _openCloseQueue.Add(new UICloseWindowCommand(destinationWindow));
                _openCloseQueue.Execute();
            }
            else
            {
                // Close and open are queued together and executed in that order.
                _openCloseQueue.Add(new UICloseWindowCommand(_currentWindow));
                _openCloseQueue.Add(new UIOpenWindowCommand(destinationWindow, windowParams, windowEvents));
                _openCloseQueue.Execute();
            }
          
        }
        else
        {
            // While commands are pending, at most one open is kept in the queue; any later open
            // request is dropped.
            if (commandsList.Any(i => i is UIOpenWindowCommand) == false)
            {
                _openCloseQueue.Add(new UIOpenWindowCommand(destinationWindow, windowParams, windowEvents));
            }
        }
    }

    public void CloseWindow(WindowType windowType)
    {
        UIBaseWindow destinationWindow = GetWindowByType(windowType);
        CloseWindow(destinationWindow);
    }

    public void CloseCurrentWindow()
    {
        if (HasOpenedWindow)
        {
            CloseWindow(_currentWindow);   
        }
    }

    private void CloseWindow(UIBaseWindow window)
    {
        if (window == null) return; // for UIInspectorWindow
        // Unlocks graph changes on every close, whether or not the window being closed locked
        // them.
        GraphManager.LockChanges(false);
        
        
        // Any pending commands are terminated before the close is queued, so the close is not left
        // behind them.
        if (_openCloseQueue.GetCommandsList().Count > 0)
        {
            _openCloseQueue.TerminateCommand();
        }
        
        _openCloseQueue.Add(new UICloseWindowCommand(window));
        _openCloseQueue.Execute();
    }


    public void SetCurrentWindow(UIBaseWindow window)
    {
        _currentWindow = window;
    }

    public bool IsOpenedWindow(WindowType windowType)
    {
        // Without a current window the lookup is skipped, so an unknown type logs no error here.
        if (!HasOpenedWindow) return false;

        return _currentWindow == GetWindowByType(windowType);
    }


    /// <summary>
    /// Takes the first entry with a matching type. An unknown type logs an error and returns null
    /// rather than throwing.
    /// </summary>
    public UIBaseWindow GetWindowByType(WindowType windowType)
    {
        var windowEntity = _windows.FirstOrDefault(i => i.WindowType == windowType);
        if (windowEntity == null)
        {
            Debug.LogError($"Invalid window type: {windowType}");
        }

        return windowEntity?.Window;
    }

    public UIBasePanel GetPanelByType(PanelType panelType)
    {
        var panelEntity = _panels.FirstOrDefault(i => i.PanelType == panelType);
        if (panelEntity == null)
        {
            Debug.LogError($"Invalid panel type: {panelType}");
        }

        return panelEntity?.Panel;
    }

    /// <summary>
    /// The cast uses as, so a window of a different class yields null.
    /// </summary>
    public T GetWindowByType<T>(WindowType windowType) where T : class
    {
        return GetWindowByType(windowType) as T;
    }

    public T GetPanelByType<T>(PanelType panelType) where T : class
    {
        return GetPanelByType(panelType) as T;
    }

    public void ShowAllUI(bool isShow)
    {
        // Only alpha changes; the canvas group's interactable and raycast settings are left as
        // they are.
        _masterCanvasGroup.alpha = isShow ? 1f : 0f;
    }

    public void ShowSocialButtonPanel()
    {
        AvailableContentData availableData = DataManager.DataStorage.AvailableContent;
        // Without content data, the social buttons default to visible.
        if(availableData == null)
        {
            _socialButtonsPanel.SetActive(true);
            return;
        }
        _socialButtonsPanel.SetActive(!availableData.IsHideSocialIcons);
    }

    public void ShowEndGameMessage(bool isShow, EndGameMessageStepData config = null)
    {
        _endGameMessage.gameObject.SetActive(isShow);
        // Text is only set when the message is shown with a config; showing it without one keeps
        // the previous text.
        if (isShow && config != null)
        {
            _endGameMessage.SetText(config);
        }
    }

    public void ShowLoadingScreen(bool isShow)
    {
        _loadingScreen.SetActive(isShow);
    }

    public void ShowPublisherLogoScreen(bool isShow)
    {
        _publisherLogoScreen.SetActive(isShow);
    }
    
    public void ShowDeveloperLogoScreen(bool isShow)
    {
        _developerLogoScreen.SetActive(isShow);
    }

    public void OpenResearchWindow()
    {
        // Research opens through the function buttons panel rather than through OpenWindow.
        GetPanelByType<FunctionButtonsPanel>(PanelType.FunctionButtonsPanel).OpenResearchWindow();
    }
    
    public void OpenBuildWindow()
    {
        OpenWindow(WindowType.BuildMenu);
    }

    public void OpenPauseMenu()
    {
        OpenWindow(WindowType.PauseMenu);
    }

    public void ShowAlert(System.Action<bool> onAnswered)
    {
        _alert.Show(onAnswered);
    }

    public void OpenDiscord()
    {
        QuestManager questManager = ServiceLocator.Current.Get<QuestManager>();
        // The quest event is sent before the link opens.
        questManager.SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.ClickToDiscordIcon);

        Application.OpenURL("https://chat.example/invite");
    }
            
    public void OpenTwitter()
    {
        Application.OpenURL("https://social.example/studio");
    }
            
    public void OpenSteam()
    {
        QuestManager questManager = ServiceLocator.Current.Get<QuestManager>();
        questManager.SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.ClickToSteamIcon);

        Application.OpenURL("steam://store/STEAM_APP_ID");
    }
    
    
    
    /// <summary>
    /// Inspector-serialised pairing of a window type with its window. Lookups take the first match,
    /// so a duplicate type shadows the later entries.
    /// </summary>
    [System.Serializable]
    public class WindowEntity
    {
        public WindowType WindowType;
        public UIBaseWindow Window;
    }

    /// <summary>
    /// The same pairing for panels, also resolved by first match.
    /// </summary>
    [System.Serializable]
    public class PanelEntity
    {
        public PanelType PanelType;
        public UIBasePanel Panel;
    }
}

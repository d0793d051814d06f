/*
 * Pause menu window. On open it wires its six buttons and pauses the game unless it is already
 * paused. On close it removes every listener and calls the pause setter again, which per the
 * existing comment restores the earlier speed. Listeners are added on each Open and cleared only
 * in Close, so every Open must be matched by a Close or handlers pile up. Button actions go to the
 * UI manager, the save manager or the game manager.
 */
using CALLENEX.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UIPauseMenu : UIBaseWindow
{
    [SerializeField] private Button _resumeButton = null;
    [SerializeField] private Button _quickSaveButton = null;
    [SerializeField] private Button _quickLoadButton = null;
    [SerializeField] private Button _optionsButton = null;
    [SerializeField] private Button _creditsButton = null;
    [SerializeField] private Button _exitButton = null;

    public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
    {
        _resumeButton.onClick.AddListener(ResumeGame);
        _quickSaveButton.onClick.AddListener(QuickSaveGame);
        _quickLoadButton.onClick.AddListener(QuickLoadGame);
        _optionsButton.onClick.AddListener(OpenOptionsWindow);
        _creditsButton.onClick.AddListener(OpenCreditsWindow);
        _exitButton.onClick.AddListener(ExitToDesktop);

        // Item2 is compared with Pause so that an already paused game is not toggled back to
        // running by this call.
        if (GameManager.CurrentSpeedStatus.Value.Item2 != DataManager.GameSpeedStatuses.Pause)
        {
            GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
        }

        base.Open(uiManager, windowParams, windowEvents);
        // OnWindowOpened is raised only after base.Open has run.
        OnWindowOpened?.Invoke();
    }

    public override void Close()
    {
        _resumeButton.onClick.RemoveAllListeners();
        _quickSaveButton.onClick.RemoveAllListeners();
        _quickLoadButton.onClick.RemoveAllListeners();
        _optionsButton.onClick.RemoveAllListeners();
        _creditsButton.onClick.RemoveAllListeners();
        _exitButton.onClick.RemoveAllListeners();

        // Pause toggles: with the game paused it resumes the speed kept from before the pause.
        GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);

        base.Close();
    }

    private void ResumeGame()
    {
        _uiManager.CloseCurrentWindow();
    }

    private void QuickSaveGame()
    {
        // Saving happens before the close request, so the save captures the paused state.
        SaveManager.Save();

        ResumeGame();
    }

    private void QuickLoadGame()
    {
        // The close is requested before the reload starts.
        ResumeGame();
        GameManager.Instance().Reload();
    }

    private void OpenOptionsWindow()
    {
        // With this menu current, OpenWindow queues a close of this menu and then the settings
        // open, so Close and its speed call run too.
        _uiManager.OpenWindow(WindowType.SettingsMenu);
    }

    private void OpenCreditsWindow()
    {
        _uiManager.OpenWindow(WindowType.CreditsWindow);
    }

    private void ExitToDesktop()
    {
        // The save completes before quitting.
        SaveManager.Save();
        GameManager.Instance().Quit();
    }
}

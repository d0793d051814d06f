/*
 * Keeps the research button enabled and tinted only while research is available and the unlock
 * quest is complete. Show refreshes the button and, if the quest is still open, subscribes to its
 * completion so the button refreshes when it finishes. Hide removes that handler.
 * OpenResearchWindow checks both conditions again before asking the UI manager for the research
 * window.
 */
using CALLENEX.Quests;
using CALLENEX.UI;
using UnityEngine;
using UnityEngine.UI;

public class FunctionButtonsPanel : UIBasePanel
{
    [Header("Research Button")]
    [SerializeField] private Button _researchButton;
    [SerializeField] private Image  _researchButtonImage;
    [SerializeField] private QuestDataSO _unlockResearchQuest;
    
    public override void Show()
    {
        SetResearchButtonStatus();
        if (!_unlockResearchQuest.IsComplete) _unlockResearchQuest.OnQuestComplete += OnUnlockQuestComplete;

        base.Show();
    }

    public override void Hide()
    {
        // Removing a handler that was never added does nothing, so Hide need not know whether Show
        // subscribed.
        _unlockResearchQuest.OnQuestComplete -= OnUnlockQuestComplete;

        base.Hide();
    }

    private void OnUnlockQuestComplete(QuestDataSO questData) => SetResearchButtonStatus();

    private void SetResearchButtonStatus()
    {
        var isButtonActive = DataManager.GetAvailableResearches().Count > 0 && _unlockResearchQuest.IsComplete;

        _researchButton.interactable  = isButtonActive;
        _researchButtonImage.color = isButtonActive ? ColorHelper.DarkMainUIColor : ColorHelper.DisabledHudUIColor;
    }

    public void OpenResearchWindow()
    {
        // These are the same two conditions SetResearchButtonStatus uses, so a call made while the
        // button should be disabled opens nothing.
        if(DataManager.GetAvailableResearches().Count == 0) return;
        if(!_unlockResearchQuest.IsComplete) return;
        
        ServiceLocator.Current.Get<UIManager>().OpenWindow(WindowType.ResearchMenu);
    }
}

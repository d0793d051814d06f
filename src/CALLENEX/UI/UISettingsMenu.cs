/*
 * Settings window: tabs filter the setting rows found under it by category, and any setting change
 * is applied through SettingsManager at once. Opening pauses the game and subscribes to every
 * row's setting; disabling undoes both subscriptions and calls the pause again. A reset action,
 * after the player confirms an alert, deletes the quick save, closes the window and reloads the
 * game.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using Tokyo;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UISettingsMenu : UIBaseWindow
    {
        [Header("Category Tabs")]
        [SerializeField] UISliderTabs _uiSliderTabs;
        [SerializeField] List<UITerm> _optionsCategories = new List<UITerm>();
        
        BaseDataSO _latestOpenTab;
        SettingsManager _settingsManager;
        List<UIBaseSettingRow> _settingsRows = new List<UIBaseSettingRow>();
        
        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _settingsManager = ServiceLocator.Current.Get<SettingsManager>();
            // Includes inactive rows, since rows hidden by a tab must still be subscribed and
            // shown later.
            _settingsRows = GetComponentsInChildren<UIBaseSettingRow>(true).ToList();
            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(new List<BaseDataSO>(_optionsCategories), _latestOpenTab, null);

            foreach (var row in _settingsRows)
            {
                row.Setting.OnValueUpdate += OnOptionValueUpdate;
            }

            // Checks the second item of the speed status against Pause so an already paused game
            // is left as is.
            if (GameManager.CurrentSpeedStatus.Value.Item2 != DataManager.GameSpeedStatuses.Pause)
            {
                GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
            }
            
            base.Open(uiManager, windowParams, windowEvents);
            OnWindowOpened?.Invoke();
        }

        void OnDisable()
        {
            _uiSliderTabs.OnTabChange -= OnTabChange;
            
            foreach (var row in _settingsRows)
            {
                row.Setting.OnValueUpdate -= OnOptionValueUpdate;
            }
            
            // Pause toggles: with the game paused it resumes the speed kept from before the pause.
            GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
        }

        void OnTabChange(BaseDataSO baseData)
        {
            if (baseData == null)
            {
                _latestOpenTab = _optionsCategories.First();
            }

            foreach (var row in _settingsRows)
            {
                // Only rows whose setting belongs to the chosen category stay active; each row's
                // OnEnable then refreshes its shown value.
                row.gameObject.SetActive(row.Setting.Category == baseData);
            }

            _latestOpenTab = baseData;
        }

        void OnOptionValueUpdate(Setting setting, int value)
        {
            _settingsManager.ApplySetting(setting);
        }

        public void OnResetProgressClick()
        {
            // The alert callback gets the player's answer; a refusal leaves everything unchanged.
            _uiManager.ShowAlert(isAccepted =>
            {
                if (!isAccepted)
                {
                    return;
                }

                SaveManager.DeleteQuickSave();
                _uiManager.CloseCurrentWindow();
                MBSingletonDD<GameManager>.Instance().Reload();
            });
        }
    }
}

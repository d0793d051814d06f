/*
 * Links an integer setting to a row of slider tabs, where the value is an index into
 * _optionsCategories. On enable, the tab at that index is selected and tab changes are subscribed
 * to. Each change writes the chosen tab's list index back into the setting.
 */
using CALLENEX.Data;
using System.Collections.Generic;
using UnityEngine;
namespace CALLENEX.UI
{
    public class UIToggleSettingRow : UIBaseSettingRow
    {
        [Space]
        [SerializeField] private List<UITerm> _optionsCategories = new List<UITerm>();
        [SerializeField] private UISliderTabs _uiSliderTabs;

        private BaseDataSO _latestOpenTab;
        
        protected override void OnEnable()
        {
            // Setting.Value must be a valid index into the list, or this lookup throws.
            _latestOpenTab = _optionsCategories[Setting.Value];
            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(new List<BaseDataSO>(_optionsCategories), _latestOpenTab);
            base.OnEnable();
        }

        private void OnDisable()
        {
            _uiSliderTabs.OnTabChange -= OnTabChange;
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            // The cast throws for a tab that is not a UITerm, and IndexOf returns -1 for one not
            // in the list.
            Setting.Value = _optionsCategories.IndexOf((UITerm)baseData);
            _latestOpenTab = baseData;
        }
    }
}

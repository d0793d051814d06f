/*
 * Settings row that shows a Setting's values in a dropdown and writes the chosen index back to
 * Setting.Value.
 */
using System.Linq;
using CALLENEX.Data;
using TMPro;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIDropdownSettingsRow : UIBaseSettingRow
    {
        [SerializeField] TMP_Dropdown _dropdown;
        
        protected override void OnEnable()
        {
            // Options are rebuilt on every enable, so a dropdown index equals the position in
            // GetValues and is stored as the value.
            _dropdown.options = Setting.GetValues().Select(optionValue => new TMP_Dropdown.OptionData(optionValue)).ToList();
            _dropdown.value = Setting.Value;
            _dropdown.onValueChanged.AddListener(OnValueChange);
            base.OnEnable();
        }

        void OnDisable()
        {
            _dropdown.onValueChanged.RemoveAllListeners();
        }

        void OnValueChange(int idx)
        {
            Setting.Value = idx;
        }
    }
}

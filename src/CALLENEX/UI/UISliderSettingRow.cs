/*
 * Settings row bound to a slider: it shows Setting.Value on enable and writes each slider move
 * back as an int.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UISliderSettingRow : UIBaseSettingRow
    {
        [Space]
        [SerializeField] Slider _valueSlider;
        
        protected override void OnEnable()
        {
            _valueSlider.value = Setting.Value;
            _valueSlider.onValueChanged.AddListener(OnValueChange);
            base.OnEnable();
        }

        void OnDisable()
        {
            _valueSlider.onValueChanged.RemoveListener(OnValueChange);
        }
        
        void OnValueChange(float newValue)
        {
            // The cast truncates, so 2.7 becomes 2.
            Setting.Value = (int)newValue;
        }
    }
}

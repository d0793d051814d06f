/*
 * Mirrors a slider's value as text while enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UISliderValueTextSync : MonoBehaviour
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private TextMeshProUGUI _text;

        private void OnEnable()
        {
            // Writes the current value first, since the listener fires only on later changes.
            OnValueChange(_slider.value);
            _slider.onValueChanged.AddListener(OnValueChange);
        }

        private void OnDisable()
        {
            _slider.onValueChanged.RemoveListener(OnValueChange);
        }

        private void OnValueChange(float newValue)
        {
            if (_text == null)
            {
                return;
            }
            // Uses default float formatting for the current culture, e.g. 3 shows as "3".
            _text.text = newValue.ToString();
        }
    }
}

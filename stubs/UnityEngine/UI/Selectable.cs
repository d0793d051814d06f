// Stand-in for UnityEngine.UI's Selectable, Button, Toggle and Slider (engine, not rebuilt): state plus listeners; the host clicks through OnPointerClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public Graphic targetGraphic;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public bool IsInteractable()
        {
            if (!_interactable)
            {
                return false;
            }

            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }

            return true;
        }

        protected bool IsClickable(PointerEventData eventData)
        {
            return eventData.button == PointerEventData.InputButton.Left && enabled && gameObject.activeInHierarchy && IsInteractable();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsClickable(eventData))
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }

                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsClickable(eventData))
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _value;

        public float minValue = 0f;
        public float maxValue = 1f;
        public bool wholeNumbers;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => Clamp(_value);
            set
            {
                var newValue = Clamp(value);
                if (newValue == Clamp(_value))
                {
                    return;
                }

                _value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }

        private float Clamp(float input)
        {
            var clamped = Mathf.Clamp(input, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(clamped) : clamped;
        }
    }
}

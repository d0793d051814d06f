// Stand-in for TextMeshPro's TMP_Dropdown (library, not rebuilt): options and a selected index that notifies its listeners.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        [System.Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => _value;
            set
            {
                var newValue = value >= options.Count ? options.Count - 1 : value;
                newValue = newValue < 0 ? 0 : newValue;
                if (newValue == _value)
                {
                    return;
                }

                // Unlike TextMeshPro, which also refreshes its caption to the chosen option, the
                // stub only stores and reports the index.
                _value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }
    }
}

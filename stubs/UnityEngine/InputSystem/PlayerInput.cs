// Stand-in for UnityEngine.InputSystem's PlayerInput, InputValue, InputActionAsset and the UI input module (device layer, not rebuilt).
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
    }

    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] private InputActionAsset _actions;

        public InputActionAsset actions
        {
            get => _actions;
            set => _actions = value;
        }
    }

    public class InputValue
    {
        private readonly object _value;

        // Host entry: the host plays PlayerInput's part and sends "On<Action>" messages with new InputValue(value).
        public InputValue(object value)
        {
            _value = value;
        }

        public bool isPressed => _value is bool pressed ? pressed : _value is float amount && amount >= 0.5f;

        public T Get<T>()
        {
            return _value == null ? default : (T)_value;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : UIBehaviour
    {
        public InputActionAsset actionsAsset { get; set; }
    }
}

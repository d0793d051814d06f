// Stand-in for UnityEngine.InputSystem's Mouse and Keyboard (device, not rebuilt): state the host sets between frames.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private int _pressFrame = -1;
        private int _releaseFrame = -1;

        public bool isPressed { get; private set; }

        public bool wasPressedThisFrame => Time.frameCount == _pressFrame;

        public bool wasReleasedThisFrame => Time.frameCount == _releaseFrame;

        // Host entry: a change set between two EngineLoop.Step calls shows in wasPressed/wasReleasedThisFrame during the next Step only.
        public void SetPressed(bool pressed)
        {
            if (isPressed == pressed)
            {
                return;
            }

            isPressed = pressed;
            if (pressed)
            {
                _pressFrame = Time.frameCount + 1;
            }
            else
            {
                _releaseFrame = Time.frameCount + 1;
            }
        }
    }

    public class Vector2Control
    {
        private Vector2 _value;

        public Vector2 ReadValue()
        {
            return _value;
        }

        public void SetValue(Vector2 value)
        {
            _value = value;
        }
    }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public class Mouse
    {
        /// <summary>
        /// This is never null here, while in the Input System Mouse.current is null when no mouse
        /// is connected.
        /// </summary>
        public static Mouse current { get; private set; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();

        public ButtonControl leftButton { get; } = new ButtonControl();

        public ButtonControl rightButton { get; } = new ButtonControl();

        public void SetPosition(Vector2 position)
        {
            this.position.SetValue(position);
        }
    }

    public class Keyboard
    {
        /// <summary>
        /// Likewise never null here, while Keyboard.current is null in the Input System when no
        /// keyboard is connected.
        /// </summary>
        public static Keyboard current { get; private set; } = new Keyboard();

        public ButtonControl escapeKey { get; } = new ButtonControl();

        public ButtonControl leftCtrlKey { get; } = new ButtonControl();
    }
}

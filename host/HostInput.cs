// The host's input: what PlayerInput (action messages) and the EventSystem (pointer events, clicks) deliver in Unity.
using System;
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Host
{
    public static class HostInput
    {
        /// <summary>
        /// PlayerInput's "Send Messages" behaviour: the action's On{Action} message to the InputManager's object.
        /// </summary>
        public static void Action(string action, object value = null)
        {
            var inputManager = ServiceLocator.Current.Get<InputManager>();
            inputManager.gameObject.SendMessage("On" + action, value == null ? null : new InputValue(value));
        }

        public static void Click(Button button) => button.OnPointerClick(Pointer(Vector2.zero));

        public static void Toggle(Toggle toggle) => toggle.OnPointerClick(Pointer(Vector2.zero));

        public static PointerEventData Pointer(Vector2 position) =>
            new PointerEventData(EventSystem.current) { position = position };

        public static void MoveMouse(Vector2 screenPosition)
        {
            Mouse.current.SetPosition(screenPosition);
            Action("CameraMouseMove", screenPosition);
        }
    }

    /// <summary>
    /// The start command's keyboard: each line typed is an input action's name (QuickSave, UIEscDown, SetGameSpeed2, ...).
    /// </summary>
    public class ConsoleInput
    {
        private readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();

        public ConsoleInput()
        {
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) _lines.Enqueue(line.Trim());
            }) { IsBackground = true }.Start();
        }

        public void Deliver()
        {
            while (_lines.TryDequeue(out var line))
            {
                if (line.Length > 0) HostInput.Action(line);
            }
        }
    }
}

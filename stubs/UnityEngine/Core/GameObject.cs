// Stand-in for UnityEngine's GameObject (engine, not rebuilt): components, active state, scene, SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal SceneData _scene;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            _scene = SceneManager.SceneForNewRoot();
            EngineLoop._objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is accepted here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public Scene scene => new Scene(_transform.root.gameObject._scene);

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy) Lifecycle.RefreshHierarchy(this);
        }

        internal void SetActiveQuietly(bool value)
        {
            _activeSelf = value;
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour) EngineLoop._behaviours.Add(behaviour);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                // Asking for a plain Transform hands back the existing one here, while Unity
                // refuses because the object already has one.
                return componentType == typeof(RectTransform) ? RectTransform.Upgrade(this) : _transform;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            Lifecycle.Refresh(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in _components)
            {
                if (component is T found) return found;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in _components)
            {
                if (type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var current = _transform; current != null; current = current._parent)
            {
                if (!includeInactive && !current.gameObject.activeInHierarchy) continue;
                var found = current.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        private bool Collect<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return false;
            foreach (var component in _components)
            {
                if (!(component is T match)) continue;
                found.Add(match);
                if (firstOnly) return true;
            }
            foreach (var child in _transform._children)
            {
                if (child.gameObject.Collect(found, includeInactive, firstOnly) && firstOnly) return true;
            }
            return false;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        // Calls the named method, private ones too, with no or one parameter, on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var component in _components.ToArray())
            {
                // Behaviours on an inactive object still receive the message here, while Unity
                // sends no messages to inactive objects.
                if (component is MonoBehaviour behaviour && !behaviour._destroyed) received |= Lifecycle.Send(behaviour, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!");
            }
        }
    }
}

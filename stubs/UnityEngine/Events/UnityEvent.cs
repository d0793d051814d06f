// Stand-in for UnityEngine.Events (engine, not rebuilt): inspector-wired (persistent) calls, which a clone carries re-pointed, then runtime listeners, in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> _listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }
    }

    /// <summary>
    /// A listener wired in the inspector: serialized with its target, so a clone of a [Serializable] event calls the
    /// clone's own target.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    public class UnityEvent : UnityEventBase
    {
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        // Host entry: what the editor records when a method is assigned to the event in the inspector.
        public void AddPersistentListener(UnityAction call)
        {
            _persistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
        }

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.Remove(call);
        }

        public void Invoke()
        {
            foreach (var call in _persistentCalls.ToArray())
            {
                if (call.target) ((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), call.target, call.methodName))();
            }

            foreach (var listener in _listeners.ToArray())
            {
                ((UnityAction)listener)();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _listeners.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }
}

// Stand-in for UnityEngine.Events (engine, not rebuilt): persistent calls (set in the scene, cloned with it) then runtime listeners, in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] protected readonly List<Delegate> _listeners = new List<Delegate>();
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // The inspector's part: a call to a public method of a scene object, kept and cloned (re-pointed) with the event.
        protected void AddPersistent(Delegate call)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)call.Target, m_MethodName = call.Method.Name });
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                var method = call.m_Target.GetType().GetMethod(call.m_MethodName, Type.GetTypeArray(args)) ??
                             call.m_Target.GetType().GetMethod(call.m_MethodName, Type.EmptyTypes);
                method.Invoke(call.m_Target, method.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        // Host entry: what the editor records when a method is assigned to the event in the inspector.
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);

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
            InvokePersistent(Array.Empty<object>());
            foreach (var listener in _listeners.ToArray())
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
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
            InvokePersistent(new object[] { arg0 });
            foreach (var listener in _listeners.ToArray())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }
}

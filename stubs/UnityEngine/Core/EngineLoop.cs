// Stand-in for Unity's player loop (engine, not rebuilt): the host's entry that runs frames and the main thread's posted work, destroys marked objects, resets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly List<Component> _deferred = new List<Component>();
        private static int _deferDepth;
        internal static bool _resetting;
        private static readonly MainThreadContext _mainThread = new MainThreadContext();

        public static bool QuitRequested { get; internal set; }

        // One frame: scene operations, Start, FixedUpdate, Update, what was posted to the main thread (an await's
        // continuation), coroutines, LateUpdate, end of frame, destruction. The main thread keeps the engine's context.
        public static void Step(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(_mainThread);
            Time.Advance(deltaTime);
            SceneManager.ProcessPending();
            RunStarts();
            // FixedUpdate runs exactly once per Step here, while Unity runs it zero or more times
            // a frame, once per elapsed fixed timestep.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            _mainThread.Run();
            Coroutine.Tick(false);
            Broadcast("LateUpdate");
            Coroutine.Tick(true);
            FlushDestroy();
        }

        // Destroys every object and clears scenes, time, quit request, opened URLs and the unsaved PlayerPrefs.
        public static void Reset()
        {
            _resetting = true;
            try
            {
                foreach (var go in _objects.ToArray())
                {
                    if (!go._destroyed && go.transform.parent == null) DestroyNow(go);
                }
                foreach (var go in _objects.ToArray()) DestroyNow(go);
            }
            finally
            {
                _resetting = false;
            }
            _objects.Clear();
            _behaviours.Clear();
            _toDestroy.Clear();
            _deferred.Clear();
            _deferDepth = 0;
            Coroutine.Clear();
            _mainThread.Clear();
            SceneManager.Clear();
            Time.Reset();
            QuitRequested = false;
            Application.OpenedURLs.Clear();
            PlayerPrefs.Forget();
        }

        private static void RunStarts()
        {
            bool any = true;
            for (int round = 0; any && round < 10; round++)
            {
                any = false;
                foreach (var behaviour in _behaviours.ToArray())
                {
                    if (behaviour._started || behaviour._destroyed || !behaviour._awoken || !behaviour.isActiveAndEnabled) continue;
                    behaviour._started = true;
                    any = true;
                    if (Lifecycle.Call(behaviour, "Start") is IEnumerator routine) behaviour.StartCoroutine(routine);
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in _behaviours.ToArray())
            {
                if (behaviour._started && !behaviour._destroyed && behaviour.isActiveAndEnabled) Lifecycle.Call(behaviour, message);
            }
        }

        internal static void MarkForDestroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            if (!_toDestroy.Contains(obj)) _toDestroy.Add(obj);
        }

        private static void FlushDestroy()
        {
            while (_toDestroy.Count > 0)
            {
                var batch = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
            _objects.RemoveAll(go => go._destroyed);
            _behaviours.RemoveAll(behaviour => behaviour._destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyHierarchy(go);
                    break;
                case Transform transform:
                    Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                    break;
                case Component component:
                    Lifecycle.Disable(component);
                    if (component._awoken) Lifecycle.Call(component, "OnDestroy");
                    component._destroyed = true;
                    component._gameObject?._components.Remove(component);
                    break;
                case ScriptableObject asset:
                    Lifecycle.Call(asset, "OnDisable");
                    Lifecycle.Call(asset, "OnDestroy");
                    asset._destroyed = true;
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        // OnDisable on the whole hierarchy, then OnDestroy, then all of it counts as destroyed.
        private static void DestroyHierarchy(GameObject root)
        {
            var objects = new List<GameObject>();
            Gather(root, objects);
            foreach (var go in objects)
            {
                foreach (var component in go._components.ToArray()) Lifecycle.Disable(component);
            }
            foreach (var go in objects)
            {
                foreach (var component in go._components.ToArray())
                {
                    if (component._awoken && !component._destroyed) Lifecycle.Call(component, "OnDestroy");
                }
            }
            foreach (var go in objects)
            {
                foreach (var component in go._components) component._destroyed = true;
                go._destroyed = true;
            }
            root.transform._parent?._children.Remove(root.transform);
        }

        private static void Gather(GameObject go, List<GameObject> objects)
        {
            if (go._destroyed) return;
            objects.Add(go);
            foreach (var child in go.transform._children.ToArray()) Gather(child.gameObject, objects);
        }

        // While a scene is built, Awake/OnEnable wait until its builder has returned, as when Unity loads a scene.
        internal static void DeferLifecycle()
        {
            _deferDepth++;
        }

        internal static bool Defer(Component component)
        {
            if (_deferDepth == 0) return false;
            _deferred.Add(component);
            return true;
        }

        internal static void ResumeLifecycle()
        {
            if (--_deferDepth > 0) return;
            var components = _deferred.ToArray();
            _deferred.Clear();
            foreach (var component in components) Lifecycle.Refresh(component);
        }
    }

    // Unity's main-thread synchronization context: what is posted to it runs once a frame, on the main thread.
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly List<(SendOrPostCallback Callback, object State)> _posted = new List<(SendOrPostCallback Callback, object State)>();

        /// <summary>
        /// Send is not overridden, so the base SynchronizationContext runs the callback at once on
        /// the calling thread, unlike Unity's context, which hands a Send from another thread to
        /// the main thread and waits for it.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_posted) _posted.Add((d, state));
        }

        // What is posted while these run waits for the next frame; an exception is logged and the rest go on.
        internal void Run()
        {
            (SendOrPostCallback Callback, object State)[] posted;
            lock (_posted)
            {
                posted = _posted.ToArray();
                _posted.Clear();
            }
            foreach (var (callback, state) in posted)
            {
                try
                {
                    callback(state);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        internal void Clear()
        {
            lock (_posted) _posted.Clear();
        }
    }

    // Unity's messages: private or public methods found by name through reflection.
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void RefreshHierarchy(GameObject go)
        {
            foreach (var component in go._components.ToArray()) Refresh(component);
            foreach (var child in go.transform._children.ToArray()) RefreshHierarchy(child.gameObject);
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity and its enabled flag.
        internal static void Refresh(Component component)
        {
            if (component._destroyed || component is Transform || EngineLoop.Defer(component)) return;
            var go = component.gameObject;
            if (!component._awoken && go.activeInHierarchy)
            {
                component._awoken = true;
                Call(component, "Awake");
                if (component._destroyed) return;
            }
            bool active = go.activeInHierarchy;
            bool shouldBeEnabled = active && component._awoken && (!(component is Behaviour behaviour) || behaviour._enabled);
            if (shouldBeEnabled && !component._enabledState)
            {
                component._enabledState = true;
                Call(component, "OnEnable");
            }
            else if (!shouldBeEnabled)
            {
                Disable(component);
            }
            if (!active && component is MonoBehaviour mono) mono.StopAllCoroutines();
        }

        internal static void Disable(Component component)
        {
            if (!component._enabledState) return;
            component._enabledState = false;
            Call(component, "OnDisable");
        }

        internal static void Awaken(ScriptableObject asset)
        {
            Call(asset, "Awake");
            Call(asset, "OnEnable");
        }

        internal static object Call(Object target, string message)
        {
            var method = Find(target.GetType(), message);
            return method == null ? null : Invoke(target, method, null);
        }

        internal static bool Send(MonoBehaviour target, string methodName, object value)
        {
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || method.IsGenericMethodDefinition) continue;
                    var parameters = method.GetParameters();
                    if (parameters.Length == 0)
                    {
                        Invoke(target, method, null);
                        return true;
                    }
                    if (parameters.Length == 1 && (value == null || parameters[0].ParameterType.IsInstanceOfType(value)))
                    {
                        Invoke(target, method, new[] { value });
                        return true;
                    }
                }
            }
            return false;
        }

        private static MethodInfo Find(Type type, string message)
        {
            if (_messages.TryGetValue((type, message), out var cached)) return cached;
            MethodInfo found = null;
            for (var current = type; found == null && current != null && current != typeof(Object); current = current.BaseType)
            {
                foreach (var method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == message && method.GetParameters().Length == 0 && !method.IsGenericMethodDefinition)
                    {
                        found = method;
                        break;
                    }
                }
            }
            _messages[(type, message)] = found;
            return found;
        }

        // An exception in a message is logged and the frame goes on, as Unity does.
        private static object Invoke(Object target, MethodInfo method, object[] arguments)
        {
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException exception)
            {
                Report(exception.InnerException ?? exception);
            }
            catch (Exception exception)
            {
                Report(exception);
            }
            return null;
        }

        private static void Report(Exception exception)
        {
            if (EngineLoop._resetting) Console.Error.WriteLine(exception);
            else Debug.LogException(exception);
        }
    }
}

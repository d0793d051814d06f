// Stand-in for UnityEngine.SceneManagement (engine, not rebuilt): scenes built by the builders the host registered, and their async operations.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; private set; }

        /// <summary>
        /// This jumps from 0 straight to 1 on completion, whereas Unity reports intermediate values
        /// while the load runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        // A handler added after completion is called at once, as in Unity.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else _completed += value;
            }
            remove => _completed -= value;
        }

        internal void Complete()
        {
            isDone = true;
            var handlers = _completed;
            _completed = null;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        internal readonly string Name;
        internal bool Loaded;

        internal SceneData(string name)
        {
            Name = name;
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name => _data?.Name;

        public bool isLoaded => _data != null && _data.Loaded;

        public bool IsValid() => _data != null && _data.Loaded;

        public GameObject[] GetRootGameObjects()
        {
            var data = _data;
            return EngineLoop._objects.Where(go => !go._destroyed && go.transform.parent == null && go._scene == data).ToArray();
        }

        public bool Equals(Scene other) => _data == other._data;

        public override bool Equals(object other) => other is Scene scene && Equals(scene);

        public override int GetHashCode() => _data?.GetHashCode() ?? 0;

        public static bool operator ==(Scene a, Scene b) => a._data == b._data;

        public static bool operator !=(Scene a, Scene b) => a._data != b._data;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> _loaded = new List<SceneData>();
        private static readonly List<(AsyncOperation operation, Action work)> _pending = new List<(AsyncOperation, Action)>();
        private static SceneData _active;
        private static SceneData _building;

        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad") { Loaded = true };

        // The host's stand-in for the build settings: the code that creates a scene's objects.
        public static void RegisterScene(string name, Action build)
        {
            _builders[name] = build;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene._data == DontDestroyScene) return false;
            _active = scene._data;
            return true;
        }

        public static Scene GetSceneByName(string name) => new Scene(_loaded.FirstOrDefault(scene => scene.Name == name));

        // Builds the scene at once.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Unity finishes LoadScene in the next frame. Here the previous scenes' root objects
            // are destroyed and the new scene's builder runs before this call returns.
            if (CanLoad(sceneName)) Load(sceneName, mode);
        }

        // Builds the scene at the start of the next frame, then completes.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!CanLoad(sceneName)) return null;
            var operation = new AsyncOperation();
            _pending.Add((operation, () => Load(sceneName, mode)));
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        // Destroys the scene's root objects at the start of the next frame, then completes.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // The only check here is that the scene is loaded, so the last loaded scene can be
            // unloaded. Unity refuses to unload the last loaded scene.
            if (!scene.isLoaded) return null;
            var operation = new AsyncOperation();
            _pending.Add((operation, () => Unload(scene._data)));
            return operation;
        }

        internal static SceneData SceneForNewRoot()
        {
            if (_building != null) return _building;
            if (_active == null)
            {
                _active = new SceneData("Untitled") { Loaded = true };
                _loaded.Add(_active);
            }
            return _active;
        }

        internal static void ProcessPending()
        {
            var batch = _pending.ToArray();
            _pending.Clear();
            foreach (var (operation, work) in batch)
            {
                work();
                operation.Complete();
            }
        }

        internal static void Clear()
        {
            _loaded.Clear();
            _pending.Clear();
            _active = null;
            _building = null;
        }

        private static bool CanLoad(string sceneName)
        {
            if (_builders.ContainsKey(sceneName)) return true;
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
            return false;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in _loaded.ToArray()) Unload(scene);
            }
            var data = new SceneData(sceneName) { Loaded = true };
            _loaded.Add(data);
            if (_active == null || mode == LoadSceneMode.Single) _active = data;
            var outer = _building;
            _building = data;
            EngineLoop.DeferLifecycle();
            try
            {
                _builders[sceneName]();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            finally
            {
                _building = outer;
                EngineLoop.ResumeLifecycle();
            }
        }

        private static void Unload(SceneData data)
        {
            if (!data.Loaded) return;
            data.Loaded = false;
            _loaded.Remove(data);
            if (_active == data) _active = _loaded.FirstOrDefault();
            foreach (var root in new Scene(data).GetRootGameObjects()) EngineLoop.DestroyNow(root);
        }
    }
}

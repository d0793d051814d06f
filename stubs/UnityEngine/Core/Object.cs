// Stand-in for UnityEngine's Object (engine, not rebuilt): names, instance ids, Unity's null check, Instantiate, Destroy.
namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;

        private readonly int _instanceId = ++_nextInstanceId;
        private string _name = string.Empty;
        internal bool _destroyed;

        public string name
        {
            get => this is Component component && component._gameObject is GameObject go ? go.name : _name;
            set
            {
                if (this is Component component && component._gameObject is GameObject go) go.name = value;
                else _name = value ?? string.Empty;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, position, rotation);
        }

        // Deferred to the end of the frame, as Unity does.
        public static void Destroy(Object obj)
        {
            EngineLoop.MarkForDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component component ? component.gameObject : target as GameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go._scene = SceneManagement.SceneManager.DontDestroyScene;
        }

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj._destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other) => other is Object obj ? this == obj : other == null && _destroyed;

        public override int GetHashCode() => _instanceId;

        public override string ToString() => _destroyed ? "null" : $"{name} ({GetType().FullName})";
    }
}

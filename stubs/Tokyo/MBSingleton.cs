// Stand-in for the Tokyo framework's MonoBehaviour singletons (outside library, rebuilt): Instance() of the live object.
using UnityEngine;

namespace Tokyo
{
    public abstract class MBSingleton<T> : MonoBehaviour where T : MBSingleton<T>
    {
        private static T _instance;

        // Null once the instance has been destroyed.
        public static T Instance()
        {
            return _instance == null ? null : _instance;
        }

        protected virtual void Awake()
        {
            _instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(_instance, this)) _instance = null;
        }
    }

    // The same, kept alive across scene unloads.
    public abstract class MBSingletonDD<T> : MBSingleton<T> where T : MBSingletonDD<T>
    {
        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }
    }
}

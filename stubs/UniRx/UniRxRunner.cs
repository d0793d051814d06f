// Stand-in for UniRx's hidden per-frame driver (library, rebuilt): polls ObserveEveryValueChanged watchers, disposes on destroy.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal sealed class UniRxRunner : MonoBehaviour
    {
        private sealed class Poller : IDisposable
        {
            public Func<bool> Tick;
            public bool Disposed;

            public void Dispose() => Disposed = true;
        }

        private static UniRxRunner _instance;
        private readonly List<Poller> _pollers = new List<Poller>();

        // The tick runs once per frame until it returns false or the returned handle is disposed.
        public static IDisposable Poll(Func<bool> tick)
        {
            if (_instance == null)
            {
                var runnerObject = new GameObject("UniRxRunner");
                DontDestroyOnLoad(runnerObject);
                _instance = runnerObject.AddComponent<UniRxRunner>();
            }

            var poller = new Poller { Tick = tick };
            _instance._pollers.Add(poller);
            return poller;
        }

        private void Update()
        {
            foreach (var poller in _pollers.ToArray())
            {
                if (!poller.Disposed && !poller.Tick()) poller.Disposed = true;
            }

            _pollers.RemoveAll(poller => poller.Disposed);
        }
    }

    internal sealed class DisposeOnDestroy : MonoBehaviour
    {
        public readonly System.Reactive.Disposables.CompositeDisposable Disposables = new System.Reactive.Disposables.CompositeDisposable();

        private void OnDestroy()
        {
            Disposables.Dispose();
        }
    }
}

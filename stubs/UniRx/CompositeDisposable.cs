// Stand-in for UniRx's CompositeDisposable (library, rebuilt): hands on to System.Reactive's own.
using System;

namespace UniRx
{
    public class CompositeDisposable : IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable _inner = new System.Reactive.Disposables.CompositeDisposable();

        public void Add(IDisposable item) => _inner.Add(item);

        // Disposes every item but stays usable; after Dispose, items added later are disposed at once.
        public void Clear() => _inner.Clear();

        public void Dispose() => _inner.Dispose();
    }
}

// Stand-in for UniRx's ReactiveCollection (library, rebuilt): a list that reports added items.
using System;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

namespace UniRx
{
    public readonly struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }

        public CollectionAddEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }
    }

    /// <summary>
    /// Only adds can be observed here; UniRx's ReactiveCollection also reports removes, moves,
    /// replaces and resets.
    /// </summary>
    public class ReactiveCollection<T> : Collection<T>
    {
        private Subject<CollectionAddEvent<T>> _add;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _add?.OnNext(new CollectionAddEvent<T>(index, item));
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd()
        {
            return _add ??= new Subject<CollectionAddEvent<T>>();
        }
    }
}

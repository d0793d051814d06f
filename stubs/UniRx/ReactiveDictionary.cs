// Stand-in for UniRx's ReactiveDictionary (library, rebuilt): a dictionary that reports replaced values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    public readonly struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }

        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue)
        {
            Key = key;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// Add and Clear raise no event here, and only replaces can be observed; UniRx's
    /// ReactiveDictionary also reports adds, removals, resets and count changes.
    /// </summary>
    public class ReactiveDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> _inner = new Dictionary<TKey, TValue>();
        private Subject<DictionaryReplaceEvent<TKey, TValue>> _replace;

        public int Count => _inner.Count;
        public Dictionary<TKey, TValue>.KeyCollection Keys => _inner.Keys;

        // Setting an existing key reports a replace (even with an equal value); a new key is just added.
        public TValue this[TKey key]
        {
            get => _inner[key];
            set
            {
                if (_inner.TryGetValue(key, out var oldValue))
                {
                    _inner[key] = value;
                    _replace?.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, oldValue, value));
                }
                else
                {
                    _inner.Add(key, value);
                }
            }
        }

        public void Add(TKey key, TValue value) => _inner.Add(key, value);
        public bool ContainsKey(TKey key) => _inner.ContainsKey(key);
        public void Clear() => _inner.Clear();

        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace()
        {
            return _replace ??= new Subject<DictionaryReplaceEvent<TKey, TValue>>();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _inner.GetEnumerator();
    }
}

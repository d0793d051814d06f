// Stand-in for UnityEngine.Pool's ObjectPool and IObjectPool (engine, not rebuilt): a stack-based pool calling the owner's create/get/release/destroy actions.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        T Get();
        void Release(T element);
        void Clear();
    }

    /// <summary>
    /// Unlike Unity's ObjectPool, this keeps no CountAll, CountActive or CountInactive counts and
    /// has no Dispose.
    /// </summary>
    public class ObjectPool<T> : IObjectPool<T> where T : class
    {
        private readonly Stack<T> _stack;
        private readonly Func<T> _createFunc;
        private readonly Action<T> _actionOnGet;
        private readonly Action<T> _actionOnRelease;
        private readonly Action<T> _actionOnDestroy;
        private readonly bool _collectionCheck;
        private readonly int _maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (createFunc == null) throw new ArgumentNullException(nameof(createFunc));
            if (maxSize <= 0) throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            _stack = new Stack<T>(defaultCapacity);
            _createFunc = createFunc;
            _actionOnGet = actionOnGet;
            _actionOnRelease = actionOnRelease;
            _actionOnDestroy = actionOnDestroy;
            _collectionCheck = collectionCheck;
            _maxSize = maxSize;
        }

        public T Get()
        {
            T element;
            if (_stack.Count == 0)
            {
                element = _createFunc();
            }
            else
            {
                element = _stack.Pop();
            }
            _actionOnGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            if (_collectionCheck && _stack.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            _actionOnRelease?.Invoke(element);
            if (_stack.Count < _maxSize)
            {
                _stack.Push(element);
            }
            else
            {
                _actionOnDestroy?.Invoke(element);
            }
        }

        // Destroys the idle elements only; elements still taken are left to their holders.
        public void Clear()
        {
            foreach (var element in _stack) _actionOnDestroy?.Invoke(element);
            _stack.Clear();
        }
    }
}

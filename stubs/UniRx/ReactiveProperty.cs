// Stand-in for UniRx's ReactiveProperty (library, rebuilt): a value that tells its subscribers when it changes.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    public class ReactiveProperty<T> : IObservable<T>
    {
        private T _value;
        private Subject<T> _changed;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                _changed?.OnNext(value);
            }
        }

        // A new subscriber gets the current value at once, then every change.
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(_value);
            return (_changed ??= new Subject<T>()).Subscribe(observer);
        }
    }
}

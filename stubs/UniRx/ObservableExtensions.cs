// Stand-in for UniRx's observable extensions (library, rebuilt): Subscribe, SubscribeWithState, ObserveEveryValueChanged, AddTo.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    public static class ObservableExtensions
    {
        // The optional parameters make System's own Subscribe(onNext) the better match where a file imports
        // both System and UniRx, so the call is never ambiguous; both do the same.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null)
        {
            return System.ObservableExtensions.Subscribe(source, onNext,
                onError ?? (e => ExceptionDispatchInfo.Capture(e).Throw()), onCompleted ?? (() => { }));
        }

        public static IDisposable SubscribeWithState<T, TState>(this IObservable<T> source, TState state, Action<T, TState> onNext)
        {
            return Subscribe(source, x => onNext(x, state));
        }

        // Emits the current value at once, then polls every frame and emits on change. Ends when the source
        // is a destroyed UnityEngine.Object.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            return System.Reactive.Linq.Observable.Create<TProperty>(observer =>
            {
                var current = propertySelector(source);
                observer.OnNext(current);
                return UniRxRunner.Poll(() =>
                {
                    if (source is UnityEngine.Object unityObject && unityObject == null)
                    {
                        observer.OnCompleted();
                        return false;
                    }

                    var next = propertySelector(source);
                    if (!EqualityComparer<TProperty>.Default.Equals(current, next))
                    {
                        current = next;
                        observer.OnNext(next);
                    }

                    return true;
                });
            });
        }

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the component's GameObject is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }

            var holder = component.gameObject.GetComponent<DisposeOnDestroy>();
            if (holder == null) holder = component.gameObject.AddComponent<DisposeOnDestroy>();
            holder.Disposables.Add(disposable);
            return disposable;
        }
    }
}

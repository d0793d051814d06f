// Stand-in for UniRx.Triggers' 2D trigger observables (library, rebuilt): a hidden component turns trigger messages into streams.
using System;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component)
        {
            return GetTrigger(component)?.Enter ?? System.Reactive.Linq.Observable.Empty<Collider2D>();
        }

        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component component)
        {
            return GetTrigger(component)?.Exit ?? System.Reactive.Linq.Observable.Empty<Collider2D>();
        }

        private static ObservableTrigger2D GetTrigger(Component component)
        {
            if (component == null) return null;
            var trigger = component.gameObject.GetComponent<ObservableTrigger2D>();
            if (trigger == null) trigger = component.gameObject.AddComponent<ObservableTrigger2D>();
            return trigger;
        }
    }

    internal sealed class ObservableTrigger2D : MonoBehaviour
    {
        private Subject<Collider2D> _enter;
        private Subject<Collider2D> _exit;

        public IObservable<Collider2D> Enter => _enter ??= new Subject<Collider2D>();
        public IObservable<Collider2D> Exit => _exit ??= new Subject<Collider2D>();

        private void OnTriggerEnter2D(Collider2D other) => _enter?.OnNext(other);

        private void OnTriggerExit2D(Collider2D other) => _exit?.OnNext(other);

        private void OnDestroy()
        {
            _enter?.OnCompleted();
            _exit?.OnCompleted();
        }
    }
}

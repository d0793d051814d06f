// Stand-in for UnityEngine's coroutines (engine, not rebuilt): Coroutine, the yield instructions and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// This derives from YieldInstruction and keeps its time read-only, while Unity's
    /// WaitForSecondsRealtime derives from CustomYieldInstruction, an IEnumerator, and has a
    /// settable waitTime.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        internal bool _done;
        private Coroutine _waiter;
        private object _wait;
        private int _waitFrame;
        private double _until;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        // Runs at once up to the first yield, as Unity does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _running.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var coroutine in _running)
            {
                if (coroutine._owner == owner && (routine == null || coroutine._routine == routine)) coroutine._done = true;
            }
        }

        internal static void Clear()
        {
            _running.Clear();
        }

        // One pass over the waiting coroutines: the one after Update, or the end-of-frame one.
        internal static void Tick(bool endOfFrame)
        {
            foreach (var coroutine in _running.ToArray())
            {
                if (coroutine._done) continue;
                if (!coroutine.OwnerActive)
                {
                    coroutine._done = true;
                    continue;
                }
                if (coroutine.Ready(endOfFrame)) coroutine.MoveNext();
            }
            _running.RemoveAll(coroutine => coroutine._done);
        }

        private bool OwnerActive => !_owner._destroyed && _owner.gameObject.activeInHierarchy;

        private bool Ready(bool endOfFrame)
        {
            if (_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (_wait)
            {
                case Coroutine nested:
                    return nested._done;
                case AsyncOperation operation:
                    return operation.isDone;
                case WaitForSeconds _:
                    return Time.frameCount > _waitFrame && Time._time >= _until;
                case WaitForSecondsRealtime _:
                    return Time.frameCount > _waitFrame && Time._unscaledTime >= _until;
                default:
                    return Time.frameCount > _waitFrame;
            }
        }

        private void MoveNext()
        {
            bool more;
            try
            {
                more = _routine.MoveNext();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                more = false;
            }
            if (!more || _done)
            {
                bool finished = !_done;
                _done = true;
                // A coroutine that waited for this one goes on at once.
                if (finished && _waiter != null && !_waiter._done && _waiter.OwnerActive) _waiter.MoveNext();
                return;
            }
            _wait = _routine.Current;
            _waitFrame = Time.frameCount;
            if (_wait is IEnumerator nested) _wait = _owner.StartCoroutine(nested);
            if (_wait is Coroutine child)
            {
                if (child._done) MoveNext();
                else child._waiter = this;
                return;
            }
            switch (_wait)
            {
                case WaitForSeconds seconds:
                    _until = Time._time + seconds._seconds;
                    break;
                case WaitForSecondsRealtime seconds:
                    _until = Time._unscaledTime + seconds._seconds;
                    break;
            }
        }
    }
}

// Stand-in for the Tokyo framework's lerp (outside library, rebuilt): a value eased from/to over time, advanced each frame.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Tokyo.Math;
using UnityEngine;

namespace Tokyo
{
    public enum UpdateType
    {
        Update
    }

    // Starts when made and is advanced by the hidden runner's Update. Progress is the linear share of Time that
    // has passed (capped at maxProgress, where the lerp ends); Value is from..to by the eased Progress.
    // isSafe: an exception thrown by a handler stops this lerp and is logged instead of reaching the frame loop.
    public class TokyoLerp
    {
        private readonly float _from;
        private readonly float _to;
        private readonly EaseType _ease;
        private readonly bool _isSafe;
        private readonly float _maxProgress;
        private readonly bool _isIgnoreTimescale;
        private float _elapsed;

        public float Value { get; private set; }
        public float Time { get; }
        public float Progress { get; private set; }
        public bool IsEnded { get; private set; }
        public bool IsPaused { get; private set; }

        public event Action<TokyoLerp> OnLerpUpdate;
        public event Action<TokyoLerp> OnLerpEnd;

        public TokyoLerp(float time, EaseType ease = EaseType.Linear, UpdateType updateType = UpdateType.Update,
            bool isSafe = false, float maxProgress = 1f, bool isIgnoreTimescale = false)
            : this(0f, 1f, time, ease, updateType, isSafe, maxProgress, isIgnoreTimescale)
        {
        }

        public TokyoLerp(float from, float to, float time, EaseType ease = EaseType.Linear,
            UpdateType updateType = UpdateType.Update, bool isSafe = false, float maxProgress = 1f,
            bool isIgnoreTimescale = false)
        {
            _from = from;
            _to = to;
            Time = time;
            _ease = ease;
            _isSafe = isSafe;
            _maxProgress = maxProgress;
            _isIgnoreTimescale = isIgnoreTimescale;
            Value = from;
            TokyoRunner.Add(this);
        }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Resume()
        {
            IsPaused = false;
        }

        // Ends the lerp without raising OnLerpEnd.
        public void Stop()
        {
            IsEnded = true;
        }

        // Jumps to a progress (a restored save); the handlers hear of it on the next frame.
        public void SetProgress(float progress)
        {
            _elapsed = progress * Time;
            Apply();
        }

        internal void Tick()
        {
            if (IsEnded || IsPaused) return;

            _elapsed += _isIgnoreTimescale ? UnityEngine.Time.unscaledDeltaTime : UnityEngine.Time.deltaTime;
            Apply();

            if (!_isSafe)
            {
                Raise();
                return;
            }

            try
            {
                Raise();
            }
            catch (Exception e)
            {
                IsEnded = true;
                Debug.LogWarning($"[Tokyo] Safe lerp stopped by an exception in its handler: {e.Message}");
            }
        }

        private void Apply()
        {
            Progress = Time > 0f ? MathF.Min(MathF.Max(_elapsed / Time, 0f), _maxProgress) : _maxProgress;
            Value = _from + (_to - _from) * TokyoEasings.Ease(Progress, _ease);
        }

        // A lerp paused by its own update handler does not end until it is resumed.
        private void Raise()
        {
            OnLerpUpdate?.Invoke(this);
            if (IsEnded || IsPaused || Progress < _maxProgress) return;

            IsEnded = true;
            OnLerpEnd?.Invoke(this);
        }
    }

    // The hidden frame driver: one DontDestroyOnLoad object, made again when it has been destroyed (its lerps go with it).
    internal class TokyoRunner : MonoBehaviour
    {
        private static TokyoRunner _instance;

        private readonly List<TokyoLerp> _lerps = new List<TokyoLerp>();
        private readonly List<TokyoLerp> _ticking = new List<TokyoLerp>();

        public static void Add(TokyoLerp lerp)
        {
            if (_instance == null)
            {
                var runnerObject = new GameObject("[TokyoRunner]");
                DontDestroyOnLoad(runnerObject);
                _instance = runnerObject.AddComponent<TokyoRunner>();
            }

            _instance._lerps.Add(lerp);
        }

        // Lerps made during this pass start on the next frame. A handler's exception does not keep the other
        // lerps from their tick; the first one is thrown on to the frame loop afterwards, as Unity reports it.
        private void Update()
        {
            ExceptionDispatchInfo error = null;
            _ticking.AddRange(_lerps);
            foreach (var lerp in _ticking)
            {
                try
                {
                    lerp.Tick();
                }
                catch (Exception e)
                {
                    error ??= ExceptionDispatchInfo.Capture(e);
                }
            }

            _ticking.Clear();
            _lerps.RemoveAll(lerp => lerp.IsEnded);
            error?.Throw();
        }
    }
}

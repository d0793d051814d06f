/*
 * Shows and hides a RectTransform by sliding, scaling or fading it, as chosen by a serialized
 * animation type. The first Show or Hide records the current anchored position as the shown
 * position. It also derives a hidden position from the show direction. Each later call stops any
 * running animation. It then either sets the end state at once when the duration is zero, or
 * starts a move, scale or opacity command that invokes the given callback on completion.
 */
using System;
using CALLENEX.Tools;
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class UIAnimation : MonoBehaviour
{
    #region Variables

    private RectTransform _target;
    private QueueCommand  _animationQueue;

    [SerializeField] private EaseType               _easing;
    [SerializeField] private UIAnimationType        _animationType;
    [SerializeField] private UIAnimationDirectionType _showDirection;

    /// <summary>
    /// Set by Init, so the positions are captured from the layout at the first call and not retaken
    /// on every call.
    /// </summary>
    private bool _isInited;

    private Vector2 _shownAnchoredPosition;
    private Vector2 _hiddenAnchoredPosition;

    private MoveRectCommand    _moveCommand;
    private ScaleRectCommand   _scaleCommand;
    private OpacityRectCommand _opacityCommand;

    [SerializeField] private      float _showDuration = .5f;
    [SerializeField] private      float _hideDuration = .5f;

    #endregion

    #region Methods

    private void Init()
    {
        if (_isInited) return;

        UpdateStartedPositions();

        _isInited = true;
    }

    private void UpdateStartedPositions()
    {
        // The RectTransform is fetched only once, on first use.
        if (_target == null) _target = GetComponent<RectTransform>();

        _shownAnchoredPosition  = _target.anchoredPosition;
        _hiddenAnchoredPosition = _shownAnchoredPosition;

        // Only one axis moves by the rect's size. For a 300 by 200 rect at (40, 10): Right hides
        // at (-300, 10), Left at (300, 10), Top at (40, -200) and Bottom at (40, 200). Any other
        // direction leaves the hidden position equal to the shown one.
        switch (_showDirection)
        {
            case UIAnimationDirectionType.Right:
                _hiddenAnchoredPosition.x = -_target.rect.width;
                break;
            case UIAnimationDirectionType.Left:
                _hiddenAnchoredPosition.x = _target.rect.width;
                break;
            case UIAnimationDirectionType.Top:
                _hiddenAnchoredPosition.y = -_target.rect.height;
                break;
            case UIAnimationDirectionType.Bottom:
                _hiddenAnchoredPosition.y = _target.rect.height;
                break;
        }
    }

    /// <summary>
    /// Show window.
    /// </summary>
    /// <param name="isImmediately">Should show window immediately?</param>
    /// <param name="showComplete">Show complete callback</param>
    /// <param name="needUpdateStartPos">When action to do this, update window positions to current positions. Need use if window size/position changed.</param>
    public void Show(bool isImmediately = false, Action<ICommand> showComplete = null, bool needUpdateStartPos = false)
    {
        Init();

        if (needUpdateStartPos) UpdateStartedPositions();

        // Each branch handles one animation type. If the type matches none of them, nothing
        // animates and the callback is never invoked.
        if (_animationType == UIAnimationType.Movement)
            CreateMoveCommand(_hiddenAnchoredPosition, _shownAnchoredPosition, isImmediately ? 0f : _showDuration,
                showComplete);

        if (_animationType == UIAnimationType.Scale) 
            CreateScaleCommand(0f, 1f, isImmediately ? 0f : _showDuration, showComplete);

        if (_animationType == UIAnimationType.Opacity) 
            CreateOpacityCommand(0f, 1f, isImmediately ? 0f : _showDuration, showComplete);
    }

    /// <summary>
    /// Hide window.
    /// </summary>
    /// <param name="isImmediately">Should hide window immediately?</param>
    /// <param name="hideComplete">Hide complete callback</param>
    public void Hide(bool isImmediately = false, Action<ICommand> hideComplete = null)
    {
        Init();

        if (_animationType == UIAnimationType.Movement)
            CreateMoveCommand(_shownAnchoredPosition, _hiddenAnchoredPosition,
                isImmediately ? 0f : _hideDuration, hideComplete);

        if (_animationType == UIAnimationType.Scale) 
            CreateScaleCommand(1f, 0f, isImmediately ? 0f : _hideDuration, hideComplete);

        if (_animationType == UIAnimationType.Opacity) 
            CreateOpacityCommand(1f, 0f, isImmediately ? 0f : _hideDuration, hideComplete);
    }

    private void CreateMoveCommand(Vector2 fromAP, Vector2 toAP, float duration, Action<ICommand> callback = null)
    {
        // Terminating the stored commands first means a Hide issued during a running Show starts
        // from a stopped animation.
        KillAllCommands();

        // A zero duration jumps straight to the end state and completes at once, with no command.
        if (Mathf.Approximately(duration, 0f))
        {
            _target.anchoredPosition = toAP;
            // The callback receives null because no command was created.
            callback?.Invoke(null);
            return;
        }

        _moveCommand = new MoveRectCommand(_target, fromAP, toAP, duration, _easing);
        // The caller's callback is attached as the completion handler, so it fires when the lerp
        // ends.
        _moveCommand.AddCompleteHandler(callback);
        _moveCommand.Execute();
    }
    
    private void CreateScaleCommand(float fromScale, float toScale, float duration, Action<ICommand> callback = null)
    {
        KillAllCommands();
        
        if (Mathf.Approximately(duration, 0f))
        {
            // The instant path sets x and y to the target and keeps z at 1, matching
            // ScaleRectCommand.
            _target.localScale = new Vector3(toScale, toScale, 1f);
            callback?.Invoke(null);
            return;
        }

        _scaleCommand = new ScaleRectCommand(_target, fromScale, toScale, duration, _easing);
        _scaleCommand.AddCompleteHandler(callback);
        _scaleCommand.Execute();
    }
    
    private void CreateOpacityCommand(float from, float to, float duration, Action<ICommand> callback = null)
    {
        KillAllCommands();
        
        if (Mathf.Approximately(duration, 0f))
        {
            // The CanvasGroup is added if missing, as OpacityRectCommand does, so the instant path
            // also works on a fresh target.
            var canvasGroup = _target.GetComponent<CanvasGroup>();
            if (canvasGroup == null) canvasGroup = _target.gameObject.AddComponent<CanvasGroup>();
            canvasGroup.alpha = to;
            callback?.Invoke(null);
            return;
        }

        _opacityCommand = new OpacityRectCommand(_target, from, to, duration, _easing);
        _opacityCommand.AddCompleteHandler(callback);
        _opacityCommand.Execute();
    }

    /// <summary>
    /// Null-conditional calls skip any command kind that has never been created.
    /// </summary>
    private void KillAllCommands()
    {
        _moveCommand?.TerminateCommand();
        _scaleCommand?.TerminateCommand();
        _opacityCommand?.TerminateCommand();
    }

    #endregion
}

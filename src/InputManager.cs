using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using CALLENEX.Quests;
using Tokyo;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using Application = UnityEngine.Application;
using Random = System.Random;
using Screen = UnityEngine.Screen;


public class InputManager : MonoBehaviour, IMPTService
{
    private const float CAMERA_ZOOM_SPEED = 100f;
    private const float CAMERA_KEYBOARD_MOVE_SPEED = 24f;
    private const float SCREEN_EDGE_BORDER_THICKNESS = 5f;
    private const float CAMERA_MOVE_TIME_TO_MAX_SPEED = .5f;
    private const float BUILD_MENU_INPUT_THRESHOLD = .5f;

    private bool _isDragStarted = false;

    private Vector3 _startDragPosition = Vector3.zero;

    private Vector3 _startCameraPos = Vector3.zero;

    private Vector2 _dragDistance;
    private Vector2 _panMovement;
    private float _panSpeed;
    private float _panFactor;

    private Vector2 _cameraKeyboardMoveVector;
    private Vector2 _cameraMouseMoveVector;

    private CameraManager _cameraManager;
    private UIManager _uiManager;

    private static readonly List<RaycastResult> _checkOverUIRaycastResults = new();
    private static int _uiLayerIndex;

    public static bool IsBlocked { get; private set; } = false;

    public static bool IsUIExclusiveGranted { get; private set; } = false;

    private bool _isNeedCloseCurrentWindow = false;

    private static bool IsMouseOverUI
    {
        get
        {
            PointerEventData pointerEventData = new(EventSystem.current)
            {
                position = MouseScreenPosition
            };
            EventSystem.current.RaycastAll(pointerEventData, _checkOverUIRaycastResults);
            return _checkOverUIRaycastResults.Count(i => i.gameObject.layer == _uiLayerIndex) > 0;
        }
    }

    private static bool IsMouseInsideGameView =>
        MouseScreenPosition.x >= 0 && MouseScreenPosition.x <= Screen.width &&
        MouseScreenPosition.y >= 0 && MouseScreenPosition.y <= Screen.height;

    public static Vector3 MouseWorldPosition
    {
        get
        {
            var worldMousePos = ServiceLocator.Current.Get<CameraManager>().MainCamera.ScreenToWorldPoint(MouseScreenPosition);
            worldMousePos.z = 0;
            return worldMousePos;
        }
    }

    public static Vector3 MouseScreenPosition => Mouse.current.position.ReadValue();

    private bool IsShowConstructionMenuAvailable =>
        _dragDistance.magnitude < BUILD_MENU_INPUT_THRESHOLD;

    public InputManager Init(CameraManager cameraManager, UIManager uiManager)
    {
        _cameraManager = cameraManager;
        _uiManager = uiManager;

        _uiLayerIndex = LayerMask.NameToLayer("UI");

        GetComponent<InputSystemUIInputModule>().actionsAsset = GetComponent<PlayerInput>().actions;

        return this;
    }

    public void OnCameraMove(InputValue inputValue)
    {
        if (IsBlocked)
        {
            return;
        }
        _cameraKeyboardMoveVector = inputValue.Get<Vector2>();
    }

    public void OnCameraMouseMove(InputValue inputValue)
    {
        _cameraMouseMoveVector = Vector2.zero;

        if (IsBlocked || !Application.isFocused)
        {
            return;
        }

        var vector = inputValue.Get<Vector2>();

        if (!IsMouseInsideGameView) return;

        if (vector.y >= Screen.height - SCREEN_EDGE_BORDER_THICKNESS)
            _cameraMouseMoveVector += Vector2.up;
        if (vector.y <= SCREEN_EDGE_BORDER_THICKNESS)
            _cameraMouseMoveVector += Vector2.down;
        if (vector.x <= SCREEN_EDGE_BORDER_THICKNESS)
            _cameraMouseMoveVector += Vector2.left;
        if (vector.x >= Screen.width - SCREEN_EDGE_BORDER_THICKNESS)
            _cameraMouseMoveVector += Vector2.right;
    }

#if DEVELOPMENT_BUILD || UNITY_EDITOR
    public void OnDebugGetScreenshot()
    {
        StartCoroutine(TakeScreenshot());
    }
    public void OnDebugShowHideUI()
    {
        _uiManager.ShowAllUI(!_uiManager.IsShownRootUI);
    }
#endif
    
    public void OnQuickSave()
    {
        if (IsBlocked)
        {
            return;
        }
        
        SaveManager.Save();
    }

    public void OnQuickLoad()
    {
        if (IsBlocked)
        {
            return;
        }
        
        MBSingletonDD<GameManager>.Instance().Reload();
    }

    public void OnOpenBuildMenu()
    {
        
        if (IsBlocked) return;

        if (IsShowConstructionMenuAvailable)
        {
            _uiManager.OpenWindow(WindowType.BuildMenu);
        }
    }

    public void OnOpenResearchWindow()
    {
        if (IsBlocked) return;

        _uiManager.OpenResearchWindow();
    }

    public void OnUIEscDown()
    {
        if (IsBlocked) return;

        if (_uiManager.HasOpenedWindow)
        {
            _uiManager.CloseCurrentWindow();
        }
        else
        {
            _uiManager.OpenWindow(WindowType.PauseMenu);
        }
    }

    public void OnCameraZoom(InputValue inputValue)
    {
        if (IsBlocked)
        {
            return;
        }

        if (IsMouseOverUI)
        {
            return;
        }

        var deltaZoom = inputValue.Get<float>();

        if (Mathf.Abs(deltaZoom) <= float.Epsilon)
        {
            return;
        }

        var sign = Mathf.Sign(deltaZoom);
        CameraZoom(sign * Time.unscaledDeltaTime * CAMERA_ZOOM_SPEED);
        
        ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.CameraZoom);
    }

    public void OnSetGameSpeed1()
    {
        if (IsBlocked || _uiManager.IsOpenedWindow(WindowType.PauseMenu))
        {
            return;
        }

        GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Speed1x);
    }

    public void OnSetGameSpeed2()
    {
        if (IsBlocked || _uiManager.IsOpenedWindow(WindowType.PauseMenu))
        {
            return;
        }

        GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Speed2x);
    }

    public void OnSetGameSpeed3()
    {
        if (IsBlocked || _uiManager.IsOpenedWindow(WindowType.PauseMenu))
        {
            return;
        }

        GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Speed3x);
    }

    public void OnPauseGameSpeed()
    {
        if (IsBlocked || _uiManager.IsOpenedWindow(WindowType.PauseMenu))
        {
            return;
        }

        GameManager.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
    }

    public void OnLeftMouse(InputValue inputValue)
    {
        if (!IsUIExclusiveGranted && IsBlocked)
        {
            return;
        }

        if (IsMouseOverUI)
        {
            return;
        }

        if (inputValue.isPressed)
        {
            _uiManager.CloseCurrentWindow();
        }
    }

    public void OnStartDragCamera()
    {
        if (IsBlocked)
        {
            return;
        }

        if (IsMouseOverUI)
        {
            return;
        }

        _isNeedCloseCurrentWindow = true;
        
        StartDrag();
    }

    public void OnDragCamera(InputValue inputValue)
    {
        if (IsBlocked)
        {
            return;
        }

        if (IsMouseOverUI && !_isDragStarted)
        {
            return;
        }

        var delta = inputValue.Get<Vector2>();
        HandleDrag(delta);

        if (!IsShowConstructionMenuAvailable && _isNeedCloseCurrentWindow)
        {
            _isNeedCloseCurrentWindow = false;
            _uiManager.CloseCurrentWindow();
        }
    }

    public void OnStopDragCamera()
    {
        _isDragStarted = false;
        _dragDistance = Vector2.zero;
    }

    private void Update()
    {
        HandleKeyboardMouseCameraMove();
    }

    private void StartDrag()
    {
        _startDragPosition = MouseScreenPosition;
        _startCameraPos = _cameraManager.VirtualCameraPosition;
        _dragDistance = Vector2.zero;
        _isDragStarted = true;
    }

    void HandleDrag(Vector2 dragDelta)
    {
        if (!_isDragStarted)
        {
            StartDrag();
        }

        Vector3 movDiff = _cameraManager.MainCamera.ScreenToWorldPoint(_startDragPosition) - MouseWorldPosition;
        movDiff = movDiff + _startCameraPos;

        _cameraManager.SetCameraPosition(movDiff);

        _dragDistance += dragDelta / _cameraManager.WorldToPixel;
        
        if(_dragDistance.magnitude > 6)
            ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.CameraMove);
    }

    private void HandleKeyboardMouseCameraMove()
    {
        if (IsBlocked)
        {
            return;
        }

        if (!IsMouseInsideGameView)
        {
            _panFactor = 0;
            return;
        }

        var combinedVector = _cameraKeyboardMoveVector + _cameraMouseMoveVector;
        combinedVector.Normalize();
        var isMoving = !Mathf.Approximately(combinedVector.magnitude, 0);

        _panMovement = isMoving ? combinedVector : _panMovement;

        var panMovement = _panMovement * _panSpeed * Time.unscaledDeltaTime;
        _dragDistance += panMovement;
        
        if(_dragDistance.magnitude > 6)
            ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.CameraMove);
        
        _cameraManager.MoveCameraWith(panMovement);

        _panFactor = isMoving
            ? _panFactor + Time.unscaledDeltaTime / CAMERA_MOVE_TIME_TO_MAX_SPEED
            : _panFactor - Time.unscaledDeltaTime / CAMERA_MOVE_TIME_TO_MAX_SPEED;
        _panFactor = Mathf.Clamp01(_panFactor);
        _panSpeed = isMoving
            ? TokyoEasings.Ease(_panFactor, EaseType.EaseOutQuad) * CAMERA_KEYBOARD_MOVE_SPEED
            : TokyoEasings.Ease(_panFactor, EaseType.EaseOutQuint) * CAMERA_KEYBOARD_MOVE_SPEED;
    }

    private void CameraZoom(float delta)
    {
        _cameraManager.SetOrthographicSize(_cameraManager.MainCamera.orthographicSize - delta);
    }

    public static void BlockInput(bool isBlocked)
    {
        IsBlocked = isBlocked;
    }

    public static void GrantUIExclusiveInput(bool isGranted)
    {
        IsUIExclusiveGranted = isGranted;
    }

#if DEVELOPMENT_BUILD || UNITY_EDITOR
    private IEnumerator TakeScreenshot()
    {
        _uiManager.ShowAllUI(false);
        yield return new WaitForEndOfFrame();
        var path = Directory.GetCurrentDirectory() + "/Screenshots/";
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        var fileName = $"Screenshot_{System.DateTime.Now:dd-MM-yyyy-HH-mm-ss}.png";
        ScreenCapture.CaptureScreenshot(Path.Combine(path, fileName));
        _uiManager.ShowAllUI(true);
    }
#endif
}

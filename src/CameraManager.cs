/*
 * Service that drives the Cinemachine virtual camera: it sets the lens orthographic size, moves
 * the camera and switches the confiner's bounding shape. Both size setters also publish the zoom
 * level to the global shader float as a 0..1 fraction of the 16–32 range. Every position write
 * goes through VirtualCameraPosition, which forces z to -10. Commands in the rest of the program
 * reach it through the service locator or by injection.
 */
using Cinemachine;
using UnityEngine;

public class CameraManager : MonoBehaviour, IMPTService
{
    private const float CAMERA_SIZE_MIN = 16f;
    private const float CAMERA_SIZE_MAX = 32f;
    private const string CAMERA_SIZE_GLOBAL_SHADER_PROPERTY = "g_CameraSize";

    [SerializeField] private Camera _mainCamera;
    [SerializeField] private CinemachineVirtualCamera _vCam;
    [SerializeField] private CinemachineConfiner _confiner;
    [SerializeField] private AnimationCurve _introSizeCurve;

    public AnimationCurve IntroSizeCurve => _introSizeCurve;

    /// <summary>
    /// Screen pixels per world unit: half the screen height divided by the camera's orthographic
    /// half-height, e.g. 1080 px and size 18 give 30.
    /// </summary>
    public float WorldToPixel => Screen.height / 2f / _mainCamera.orthographicSize;

    public Vector3 VirtualCameraPosition
    {
        get => _vCam.transform.position;
        private set
        {
            // to prevent object being out of camera
            value.z = -10;
            _vCam.transform.position = value;
        }
    }

    public Camera MainCamera => _mainCamera;
    
    public void SetOrthographicSize(float size)
    {
        // Out-of-range sizes are pinned to the limits, e.g. 40 becomes 32 and the shader value 1;
        // size 24 gives 0.5.
        size = Mathf.Clamp(size, CAMERA_SIZE_MIN, CAMERA_SIZE_MAX);
        
        _vCam.m_Lens.OrthographicSize = size;
        Shader.SetGlobalFloat(CAMERA_SIZE_GLOBAL_SHADER_PROPERTY, Mathf.InverseLerp(CAMERA_SIZE_MIN, CAMERA_SIZE_MAX, size));
    }
    
    public void UnclampedSetOrthographicSize(float size)
    {
        // The lens takes any value, but InverseLerp still clamps the shader value to 0..1, e.g.
        // size 8 publishes 0.
        _vCam.m_Lens.OrthographicSize = size;
        Shader.SetGlobalFloat(CAMERA_SIZE_GLOBAL_SHADER_PROPERTY, Mathf.InverseLerp(CAMERA_SIZE_MIN, CAMERA_SIZE_MAX, size));
    }


    public void SetCameraPosition(Vector3 position)
    {
        // When Cinemachine's final position differs from its raw one, such as when the confiner
        // has moved it, the new position is blended 10% toward the final one instead of being set
        // directly.
        if (_vCam.State.FinalPosition != _vCam.State.RawPosition)
        {
            VirtualCameraPosition = Vector3.Lerp(position, _vCam.State.FinalPosition, 0.1f);
            return;
        }

        VirtualCameraPosition = position;
    }

    public void MoveCameraWith(Vector3 positionOffset)
    {
        SetCameraPosition(VirtualCameraPosition + positionOffset);
    }

    public void DisableConfiner()
    {
        _confiner.m_BoundingShape2D = null;
        _confiner.enabled = false;
    }

    public void SetConfiner(Collider2D collider)
    {
        // The cached path is invalidated before the new shape is assigned, so the bounds are
        // rebuilt for this collider.
        _confiner.InvalidatePathCache();
        _confiner.m_BoundingShape2D = collider;
        _confiner.enabled = true;
    }
}

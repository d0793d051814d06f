// Stand-in for Cinemachine (library, not rebuilt): a virtual camera following its transform, a 2D confiner clamping it, a brain driving the Camera.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public struct CameraState
    {
        public Vector3 RawPosition;
        public Vector3 FinalPosition;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        private static readonly List<CinemachineVirtualCamera> _activeCameras = new List<CinemachineVirtualCamera>();

        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10f };

        internal static CinemachineVirtualCamera Live
        {
            get
            {
                _activeCameras.RemoveAll(vcam => vcam == null);
                return _activeCameras.Count > 0 ? _activeCameras[_activeCameras.Count - 1] : null;
            }
        }

        // The confiner is a plain point clamp into its shape's bounds (screen edges are not confined).
        public CameraState State
        {
            get
            {
                var raw = transform.position;
                var final = raw;
                var confiner = GetComponent<CinemachineConfiner>();
                if (confiner != null && confiner.enabled && confiner.m_BoundingShape2D != null)
                {
                    var bounds = confiner.m_BoundingShape2D.bounds;
                    final.x = Mathf.Clamp(final.x, bounds.min.x, bounds.max.x);
                    final.y = Mathf.Clamp(final.y, bounds.min.y, bounds.max.y);
                }

                return new CameraState { RawPosition = raw, FinalPosition = final };
            }
        }

        private void OnEnable()
        {
            _activeCameras.Remove(this);
            _activeCameras.Add(this);
        }

        private void OnDisable()
        {
            _activeCameras.Remove(this);
        }
    }

    public class CinemachineConfiner : MonoBehaviour
    {
        public Collider2D m_BoundingShape2D;

        public void InvalidatePathCache()
        {
        }
    }

    // Put on the main Camera's object: copies the live (last enabled) virtual camera's final position and lens to it.
    public class CinemachineBrain : MonoBehaviour
    {
        private void LateUpdate()
        {
            var vcam = CinemachineVirtualCamera.Live;
            if (vcam == null)
            {
                return;
            }

            transform.position = vcam.State.FinalPosition;
            var outputCamera = GetComponent<Camera>();
            if (outputCamera != null)
            {
                outputCamera.orthographicSize = vcam.m_Lens.OrthographicSize;
            }
        }
    }
}

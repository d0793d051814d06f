// Stand-in for UnityEngine's Camera (engine, not rebuilt): an orthographic camera looking down +z, screen to world from its position, size and Screen.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private float _orthographicSize = 5f;

        public float orthographicSize
        {
            get => _orthographicSize;
            set => _orthographicSize = value;
        }

        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // Screen pixels (origin bottom-left) to world; position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var cam = transform.position;
            var x = (position.x / Screen.width * 2f - 1f) * _orthographicSize * aspect;
            var y = (position.y / Screen.height * 2f - 1f) * _orthographicSize;
            return new Vector3(cam.x + x, cam.y + y, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var cam = transform.position;
            var x = ((position.x - cam.x) / (_orthographicSize * aspect) + 1f) / 2f * Screen.width;
            var y = ((position.y - cam.y) / _orthographicSize + 1f) / 2f * Screen.height;
            return new Vector3(x, y, position.z - cam.z);
        }
    }
}

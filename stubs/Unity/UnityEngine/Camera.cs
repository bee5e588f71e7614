// Stand-in for the Unity engine: a perspective camera looking along its forward axis.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// The enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.SceneComponents<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        private float HalfHeight => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>
        /// Pixels from the bottom left; z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = local.x / (local.z * HalfHeight * aspect);
            float y = local.y / (local.z * HalfHeight);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }

        /// <summary>
        /// The ray from the near plane through a pixel.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * HalfHeight * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * HalfHeight;
            Vector3 direction = transform.rotation * new Vector3(x, y, 1f);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }
}

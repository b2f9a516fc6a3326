// Stand-in for UnityEngine.Camera (Unity engine): a perspective camera that turns screen points into rays from its transform and back.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private float _nearClipPlane = 0.3f;
        [SerializeField] private float _farClipPlane = 1000f;

        public float fieldOfView { get => _fieldOfView; set => _fieldOfView = value; }
        public float nearClipPlane { get => _nearClipPlane; set => _nearClipPlane = value; }
        public float farClipPlane { get => _farClipPlane; set => _farClipPlane = value; }
        /// <summary>
        /// The camera's viewport rect is ignored: the pixel size is always the full screen's.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.AllGameObjects())
                    if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() is Camera cam && cam.enabled) return cam;
                return null;
            }
        }

        private float TanHalfFov => (float)Math.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Viewport (0..1, 0..1) to a ray from the camera's position; the centre (0.5, 0.5) looks along its forward.
        public Ray ViewportPointToRay(Vector3 position)
        {
            float t = TanHalfFov;
            var local = new Vector3((position.x * 2f - 1f) * t * aspect, (position.y * 2f - 1f) * t, 1f);
            // The ray starts at the camera's position, whereas Unity's ViewportPointToRay and
            // ScreenPointToRay start it on the near clip plane.
            return new Ray(transform.position, transform.rotation * local);
        }
        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / Math.Max(1, pixelWidth), position.y / Math.Max(1, pixelHeight), position.z));

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = TanHalfFov, z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3((local.x / (z * t * aspect) + 1f) * 0.5f, (local.y / (z * t) + 1f) * 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }
}

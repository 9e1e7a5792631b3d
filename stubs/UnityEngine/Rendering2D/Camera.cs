// Stand-in for UnityEngine's Camera (no rendering: an orthographic view for the viewport conversions).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        private float ViewHeight => 2f * orthographicSize;
        private float ViewWidth => Screen.height > 0 ? ViewHeight * Screen.width / Screen.height : ViewHeight;

        /// <summary>x, y in 0..1 across the view (camera rotation ignored); z is the depth in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) / ViewWidth + 0.5f, (position.y - eye.y) / ViewHeight + 0.5f, position.z - eye.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - 0.5f) * ViewWidth, eye.y + (position.y - 0.5f) * ViewHeight, eye.z + position.z);
        }
    }
}

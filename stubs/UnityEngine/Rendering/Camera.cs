// Stand-in for Unity's UnityEngine.Camera: not the engine; only the members this project calls. It renders
// nothing: it holds its settings and maps world points to the screen as the engine does.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public partial class Camera : Behaviour
    {
        /// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.sceneObjects)
                {
                    if (go.live && go.CompareTag("MainCamera") && go.GetComponent<Camera>() is Camera camera && camera.enabled) return camera;
                }
                return null;
            }
        }

        /// <summary>Viewport in normalized screen coordinates.</summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect => pixelRect.width / pixelRect.height;

        /// <summary>Screen pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? orthographicSize : local.z * System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Rect pixels = pixelRect;
            return new Vector3(
                pixels.x + (local.x / (halfHeight * aspect) + 1f) * 0.5f * pixels.width,
                pixels.y + (local.y / halfHeight + 1f) * 0.5f * pixels.height,
                local.z);
        }
    }
}

// Stand-in for URP's UniversalAdditionalCameraData: not the render pipeline; only the members this project
// calls. It keeps the camera's URP settings; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType
    {
        Base,
        Overlay
    }

    public partial class UniversalAdditionalCameraData : MonoBehaviour
    {
        public CameraRenderType renderType { get; set; } = CameraRenderType.Base;
        public List<Camera> cameraStack { get; } = new List<Camera>();
    }

    public static partial class CameraExtensions
    {
        /// <summary>The camera's URP data, added on first request as URP does.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            return camera.TryGetComponent(out UniversalAdditionalCameraData data) ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}

/*
 * Applies the viewport rect to Camera.main and does nothing when no camera is tagged MainCamera.
 */
using UnityEngine;

namespace alviRa.Unity.Rendering
{
    public class DefaultFixedAspectRenderExecutor : IFixedAspectRenderExecutor
    {
        public void Execute(Rect rect)
        {
            Camera camera = Camera.main;
            if (camera == null)
                return;
            camera.rect = rect;
        }
    }
}

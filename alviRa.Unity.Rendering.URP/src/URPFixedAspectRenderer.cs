/*
 * Sets the main camera's viewport rect and copies it onto each camera in its URP camera stack.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using alviRa.Unity;

namespace alviRa.Unity.Rendering.URP;

public class URPFixedAspectRenderer : IFixedAspectRenderExecutor
{
    public void Execute(Rect rect)
    {
        var camera = Camera.main;
        if (camera == null)
        {
            // With no main camera, nothing is changed.
            return;
        }
        camera.rect = rect;
        var data = camera.GetUniversalAdditionalCameraData();
        foreach (var stackedCamera in data.cameraStack)
        {
            stackedCamera.rect = rect;
        }
    }
}

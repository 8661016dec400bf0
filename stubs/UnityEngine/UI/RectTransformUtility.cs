// Stand-in for Unity's RectTransformUtility: not the engine; only the members this project calls. Screen points
// become rays through the camera (or straight into the screen with no camera) that meet the rectangle's plane.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's RectTransformUtility, which reads a rectangle as last laid out, this stub
    /// first re-places the root screen-space canvas so the rectangle matches the current screen and
    /// camera.
    /// </summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            rect.GetComponentInParent<Canvas>()?.rootCanvas.Place();

            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f), direction = Vector3.forward;
            if (cam != null)
            {
                Rect pixels = cam.pixelRect;
                float x = (screenPoint.x - pixels.x) / pixels.width * 2f - 1f, y = (screenPoint.y - pixels.y) / pixels.height * 2f - 1f;
                Transform eye = cam.transform;
                if (cam.orthographic)
                {
                    origin = eye.position + eye.rotation * new Vector3(x * cam.orthographicSize * cam.aspect, y * cam.orthographicSize, 0f);
                    direction = eye.rotation * Vector3.forward;
                }
                else
                {
                    float tan = MathF.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                    origin = eye.position;
                    direction = eye.rotation * new Vector3(x * tan * cam.aspect, y * tan, 1f);
                }
            }

            Vector3 normal = rect.rotation * Vector3.forward;
            float facing = Dot(direction, normal);
            if (MathF.Abs(facing) < 1e-6f) return false;
            float distance = Dot(rect.position - origin, normal) / facing;
            if (distance < 0f) return false;
            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }

        private static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }
}

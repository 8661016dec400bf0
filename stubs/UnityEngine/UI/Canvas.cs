// Stand-in for Unity's Canvas, CanvasRenderer, CanvasScaler and GraphicRaycaster: not the engine; only the members
// this project calls. Nothing is drawn; a screen-space canvas is sized to the screen and placed in front of its
// camera as Unity places it, and at the end of each frame the changed graphics rebuild their geometry before
// willRenderCanvases runs.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas : Behaviour
    {
        private static readonly List<Canvas> enabledCanvases = new List<Canvas>();

        public static event Action willRenderCanvases;

        public RenderMode renderMode { get; set; }
        public float planeDistance { get; set; } = 100f;
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    if (t.GetComponent<Canvas>() is Canvas canvas && canvas) root = canvas;
                }
                return root;
            }
        }

        static Canvas()
        {
            StandIn.onEndOfFrame += _ =>
            {
                foreach (Canvas canvas in enabledCanvases.ToArray()) canvas.Place();
                UI.Graphic.RebuildChanged();
                willRenderCanvases?.Invoke();
            };
        }

        private void OnEnable() => enabledCanvases.Add(this);
        private void OnDisable() => enabledCanvases.Remove(this);

        /// <summary>A root screen-space canvas covers the screen: overlay in pixels, camera mode at planeDistance in front of the camera.</summary>
        internal void Place()
        {
            if (renderMode == RenderMode.WorldSpace || rootCanvas != this) return;
            if (GetComponent<UI.CanvasScaler>() is UI.CanvasScaler scaler && scaler.enabled) scaleFactor = scaler.Factor();
            Camera camera = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            Rect pixels = camera != null ? camera.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
            RectTransform rect = (RectTransform)transform;
            rect.sizeDelta = pixels.size / scaleFactor;
            if (camera == null)
            {
                rect.position = new Vector3(pixels.center.x, pixels.center.y, 0f);
                rect.rotation = Quaternion.identity;
                rect.localScale = Vector3.one * scaleFactor;
                return;
            }
            Transform eye = camera.transform;
            float height = camera.orthographic ? 2f * camera.orthographicSize : 2f * planeDistance * MathF.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            rect.position = eye.position + eye.rotation * (Vector3.forward * planeDistance);
            rect.rotation = eye.rotation;
            rect.localScale = Vector3.one * (height * scaleFactor / pixels.height);
        }
    }

    /// <summary>Holds the mesh a graphic gives it; nothing is drawn.</summary>
    public partial class CanvasRenderer : Component
    {
        [NonSerialized] private Mesh mesh;

        public void SetMesh(Mesh mesh) => this.mesh = mesh;
        public Mesh GetMesh() => mesh;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public partial class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight
        }

        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }

        /// <summary>Scale with screen size: the width and height ratios blended in log space by matchWidthOrHeight.</summary>
        internal float Factor()
        {
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return 1f;
            float width = MathF.Log2(Screen.width / referenceResolution.x);
            float height = MathF.Log2(Screen.height / referenceResolution.y);
            return MathF.Pow(2f, width + (height - width) * matchWidthOrHeight);
        }
    }

    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : UIBehaviour
    {
        internal static readonly List<GraphicRaycaster> enabledRaycasters = new List<GraphicRaycaster>();

        protected override void OnEnable() => enabledRaycasters.Add(this);
        protected override void OnDisable() => enabledRaycasters.Remove(this);

        /// <summary>Appends the active raycast-target graphics of this canvas under the point, the top-most (last drawn) first.</summary>
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            canvas.rootCanvas.Place();
            Camera camera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic graphic = graphics[i];
                if (!graphic.enabled || !graphic.raycastTarget || graphic.canvas != canvas) continue;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(graphic.rectTransform, eventData.position, camera, out Vector2 local)) continue;
                if (graphic.rectTransform.rect.Contains(local)) resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject });
            }
        }
    }
}

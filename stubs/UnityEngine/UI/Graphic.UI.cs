// Stand-in for Unity's UGUI graphics (Graphic, Image, RawImage): not the engine; only the members this project
// calls. Nothing is drawn: a graphic keeps its material and sprite, and an enabled graphic on a canvas
// rebuilds its geometry (UpdateGeometry) at the end of a frame after it was enabled, changed or resized.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public partial class Graphic
    {
        private static readonly List<Graphic> enabledGraphics = new List<Graphic>();
        private static Material defaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;
        [NonSerialized] private bool changed;
        [NonSerialized] private Vector2 builtSize;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial ??= new Material(Shader.Find("UI/Default"));
            set => m_Material = value;
        }

        public virtual Texture mainTexture => Texture2D.whiteTexture;
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        public RectTransform rectTransform => transform as RectTransform;

        internal void SetChanged() => changed = true;

        protected override void OnEnable()
        {
            enabledGraphics.Add(this);
            changed = true;
        }

        protected override void OnDisable() => enabledGraphics.Remove(this);

        /// <summary>Where the engine builds the mesh; the stand-in draws nothing.</summary>
        protected virtual void UpdateGeometry() { }

        internal static void RebuildChanged()
        {
            foreach (Graphic graphic in enabledGraphics.ToArray())
            {
                Vector2 size = graphic.rectTransform.rect.size;
                if (!graphic.isActiveAndEnabled || graphic.canvas == null || (!graphic.changed && size == graphic.builtSize)) continue;
                graphic.changed = false;
                graphic.builtSize = size;
                graphic.UpdateGeometry();
            }
        }
    }

    public partial class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetChanged();
            }
        }
    }

    public partial class RawImage : MaskableGraphic
    {
    }
}

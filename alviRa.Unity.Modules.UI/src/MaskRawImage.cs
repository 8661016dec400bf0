/*
 * Draws a RawImage through a material whose shader takes a mask texture plus a scale and offset
 * for it. Each property setter stores its value and writes it straight into the current material.
 * UpdateGeometry writes all of them again before each mesh rebuild, so values loaded with the
 * scene or edited in the inspector also reach the material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace alviRa.Unity.Modules.UI
{
    public class MaskRawImage : RawImage
    {
        public static readonly string shaderName = "alviRa/UGUI/MaskImage";
        /// <summary>
        /// Shader property IDs are looked up once and shared by all instances; the names must match
        /// the properties the shader declares.
        /// </summary>
        static readonly int maskSTID = Shader.PropertyToID("maskST");
        static readonly int maskTextureID = Shader.PropertyToID("maskTextrue");
        [SerializeField]
        Vector2 _maskScale = new(1, 1);
        [SerializeField]
        Vector2 _maskOffset;
        [SerializeField]
        Texture _maskTexture = null;
        Material myMaterial;
        public Vector2 maskScale
        {
            get => _maskScale;
            set => SetMaskScale(value);
        }
        public Vector2 maskOffset
        {
            get => _maskOffset;
            set => SetMaskOffset(value);
        }
        public Texture maskTexture
        {
            get => _maskTexture;
            set => SetMaskTexture(value);
        }
        /// <summary>
        /// A material set in the inspector or by code alvira. Otherwise each instance creates its
        /// own hidden, unsaved material from the mask shader on first use.
        /// </summary>
        public override Material material
        {
            get
            {
                if (m_Material != null) { return m_Material; }
                // Built once per instance; HideAndDontSave keeps it out of the hierarchy and out
                // of saved scenes, and it is kept even if a material is assigned later.
                if (myMaterial == null) { myMaterial = new(Shader.Find(shaderName)) { hideFlags = HideFlags.HideAndDontSave }; }
                return myMaterial;
            }
            set => base.material = value;
        }

        /// <summary>
        /// The hidden material is made for this instance alone, so it goes with it.
        /// </summary>
        protected override void OnDestroy()
        {
            if (myMaterial != null) Destroy(myMaterial);
            base.OnDestroy();
        }

        protected override void UpdateGeometry()
        {
            // A null mask is sent as Unity's built-in white texture rather than leaving the slot
            // empty.
            material.SetTexture(maskTextureID, _maskTexture == null ? Texture2D.whiteTexture : maskTexture);
            // Packed as (scale.x, scale.y, offset.x, offset.y); the default scale (1, 1) and zero
            // offset give (1, 1, 0, 0).
            material.SetVector(maskSTID, new Vector4(maskScale.x, maskScale.y, maskOffset.x, maskOffset.y));
            base.UpdateGeometry();
        }

        void SetMaskScale(Vector2 value)
        {
            _maskScale = value;
            material.SetVector(maskSTID, new Vector4(maskScale.x, maskScale.y, maskOffset.x, maskOffset.y));
        }

        void SetMaskOffset(Vector2 value)
        {
            _maskOffset = value;
            material.SetVector(maskSTID, new Vector4(maskScale.x, maskScale.y, maskOffset.x, maskOffset.y));
        }

        void SetMaskTexture(Texture value)
        {
            _maskTexture = value;
            material.SetTexture(maskTextureID, _maskTexture == null ? Texture2D.whiteTexture : _maskTexture);
        }
    }
}

/*
 * Draws an Image through a material whose shader receives four corner radii, an edge softness and
 * the rect's aspect ratio. Radii and softness live in serialized fields; each property setter and
 * each grouped SetRadius call updates the fields and pushes the new value into the current
 * material at once. UpdateGeometry sends the aspect and all other values before each mesh rebuild,
 * so the aspect follows size changes and inspector or scene values reach the shader.
 */
using UnityEngine;
using UnityEngine.UI;

namespace alviRa.Unity.Modules.UI
{
    public class RoundedImage : Image
    {
        public static readonly string shaderName = "alviRa/UGUI/RoundedImage";
        /// <summary>
        /// Softness is sent under the aaRatio name, and the four radii travel together in one
        /// vector under radiusArray.
        /// </summary>
        static readonly int aspectID = Shader.PropertyToID("aspect");
        static readonly int softnessID = Shader.PropertyToID("aaRatio");
        static readonly int radiusArrayID = Shader.PropertyToID("radiusArray");
        [SerializeField]
        float _softness = 0;
        [SerializeField]
        float _topLeftRadius = 0;
        [SerializeField]
        float _topRightRadius = 0;
        [SerializeField]
        float _bottomLeftRadius = 0;
        [SerializeField]
        float _bottomRightRadius = 0;
        Material myMaterial;
        public float softness
        {
            get => _softness;
            set => SetSoftness(value);
        }
        public float topLeftRadius
        {
            get => _topLeftRadius;
            set => SetTopLeftRadius(value);
        }
        public float topRightRadius
        {
            get => _topRightRadius;
            set => SetTopRightRadius(value);
        }
        public float bottomLeftRadius
        {
            get => _bottomLeftRadius;
            set => SetBottomLeftRadius(value);
        }
        public float bottomRightRadius
        {
            get => _bottomRightRadius;
            set => SetBottomRightRadius(value);
        }
        /// <summary>
        /// Same fallback as the mask image: an explicit material alvira, otherwise a hidden
        /// per-instance material from the rounded shader is created on first use.
        /// </summary>
        public override Material material
        {
            get
            {
                // An assigned material is returned as is, so every property write in this class
                // then goes into that material object, shared with anything else that uses it.
                if (m_Material != null) { return m_Material; }
                // Made once per instance from the shader found by name, hidden from the hierarchy
                // and never saved with the scene.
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

        /// <summary>
        /// Grouped setters overwrite only the named corners and resend the whole vector, so the
        /// other corners keep their values: SetRadiusTop(8) after SetRadius(4) gives (4, 4, 8, 8).
        /// </summary>
        public void SetRadius(float radius)
        {
            _topLeftRadius = _topRightRadius = _bottomLeftRadius = _bottomRightRadius = radius;
            // The vector holds bottom-left, bottom-right, top-left, top-right in x, y, z, w, and
            // every radiusArray write in this class keeps that order.
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }

        public void SetRadiusTop(float radius)
        {
            _topLeftRadius = _topRightRadius = radius;
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }

        public void SetRadiusLeft(float radius)
        {
            _topLeftRadius = _bottomLeftRadius = radius;
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }

        public void SetRadiusRight(float radius)
        {
            _topRightRadius = _bottomRightRadius = radius;
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }

        public void SetRadiusBottom(float radius)
        {
            _bottomLeftRadius = _bottomRightRadius = radius;
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }

        protected override void UpdateGeometry()
        {
            // The aspect comes from the current rect size through XDividedByY, so it is recomputed
            // whenever the graphic rebuilds its geometry, such as after a resize.
            material.SetFloat(aspectID, rectTransform.rect.size.XDividedByY());
            material.SetFloat(softnessID, _softness);
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
            base.UpdateGeometry();
        }

        /// <summary>
        /// Setting softness or a single radius touches only the material, not the mesh; the aspect
        /// stays as last computed in UpdateGeometry.
        /// </summary>
        void SetSoftness(float value)
        {
            _softness = value;
            material.SetFloat(softnessID, _softness);
        }

        void SetTopLeftRadius(float value)
        {
            _topLeftRadius = value;
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }

        void SetTopRightRadius(float value)
        {
            _topRightRadius = value;
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }

        void SetBottomLeftRadius(float value)
        {
            _bottomLeftRadius = value;
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }

        void SetBottomRightRadius(float value)
        {
            _bottomRightRadius = value;
            material.SetVector(radiusArrayID, new Vector4(_bottomLeftRadius, _bottomRightRadius, _topLeftRadius, _topRightRadius));
        }
    }
}

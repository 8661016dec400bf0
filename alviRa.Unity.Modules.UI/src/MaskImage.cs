/*
 * Image that blends through a mask texture whose scale and offset go to the shader as one vector.
 * A missing texture is replaced by Texture2D.whiteTexture before being set. Setters and
 * UpdateGeometry push values to the material the same way. The material getter creates a hidden
 * private material per instance when none is assigned, and OnDestroy destroys only that one.
 */
using UnityEngine;
using UnityEngine.UI;

#nullable enable

namespace alviRa.Unity.Modules.UI;

/// <summary> 蒙版Image </summary>
public class MaskImage : Image
{
    public static readonly string shaderName = "alviRa/UGUI/MaskImage";
    private static readonly int maskSTID = Shader.PropertyToID("maskST");
    private static readonly int maskTextureID = Shader.PropertyToID("maskTextrue");

    [SerializeField] private Vector2 _maskScale = new(1, 1);
    [SerializeField] private Vector2 _maskOffset;
    [SerializeField] private Texture? _maskTexture;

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

    public Texture? maskTexture
    {
        get => _maskTexture;
        set => SetMaskTexture(value);
    }

    public override Material material
    {
        get
        {
            if (m_Material != null) return m_Material;

            if (myMaterial == null)
            {
                myMaterial = new Material(Shader.Find(shaderName));
                myMaterial.hideFlags = HideFlags.HideAndDontSave;
            }

            return myMaterial;
        }
        set => base.material = value;
    }

    private Material? myMaterial;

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
        material.SetTexture(maskTextureID, maskTexture == null ? Texture2D.whiteTexture : maskTexture);
        // Packed as (scale.x, scale.y, offset.x, offset.y); with the serialized defaults this is
        // (1, 1, 0, 0).
        material.SetVector(maskSTID, new Vector4(maskScale.x, maskScale.y, maskOffset.x, maskOffset.y));
        base.UpdateGeometry();
    }

    /// <summary>
    /// Each setter rebuilds the whole vector from both properties, so changing scale keeps the
    /// current offset and the reverse.
    /// </summary>
    private void SetMaskScale(Vector2 value)
    {
        _maskScale = value;
        material.SetVector(maskSTID, new Vector4(maskScale.x, maskScale.y, maskOffset.x, maskOffset.y));
    }

    private void SetMaskOffset(Vector2 value)
    {
        _maskOffset = value;
        material.SetVector(maskSTID, new Vector4(maskScale.x, maskScale.y, maskOffset.x, maskOffset.y));
    }

    private void SetMaskTexture(Texture? value)
    {
        _maskTexture = value;
        material.SetTexture(maskTextureID, _maskTexture == null ? Texture2D.whiteTexture : _maskTexture);
    }
}

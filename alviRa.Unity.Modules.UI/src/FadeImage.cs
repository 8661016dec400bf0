/*
 * Image whose shader receives a fade amount, a position and a direction packed into one Vector4.
 * Every setter stores its field and calls SetDataToMaterial, and UpdateGeometry calls it too
 * before each rebuild. Fade and position pass through Math.Clamp01 before being stored, while the
 * direction enum is mapped to two numbers. When no material is assigned, a hidden per-instance
 * material is created lazily and destroyed with the component.
 */
using UnityEngine;
using UnityEngine.UI;

#nullable enable

namespace alviRa.Unity.Modules.UI;

/// <summary> 渐变Image </summary>
public class FadeImage : Image
{
    [SerializeField] private float _fade = 0.5f;
    [SerializeField] private float _position = 0.5f;

    [SerializeField] private FadeDirection _fadeDirection;

    public float fade
    {
        get => _fade;
        set => SetFade(value);
    }

    public float position
    {
        get => _position;
        set => SetPosition(value);
    }

    public FadeDirection fadeDirection
    {
        get => _fadeDirection;
        set => SetFadeDirection(value);
    }

    public static readonly string shaderName = "alviRa/UGUI/FadeImage";

    private static readonly int dataID = Shader.PropertyToID("data");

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
        SetDataToMaterial();
        base.UpdateGeometry();
    }

    private void SetFade(float value)
    {
        _fade = Math.Clamp01(value);
        SetDataToMaterial();
    }

    private void SetPosition(float value)
    {
        _position = Math.Clamp01(value);
        SetDataToMaterial();
    }

    private void SetFadeDirection(FadeDirection value)
    {
        _fadeDirection = value;
        SetDataToMaterial();
    }

    private void SetDataToMaterial()
    {
        float x, y;
        // Traced: LeftToRight gives x 0, y 1; RightToLeft x 1, y 1; BottomToTop x 0, y 0;
        // TopToBottom x 1, y 0; Horizontal x 0.5, y 1; Vertical x 0.5, y 0.
        x = _fadeDirection is FadeDirection.LeftToRight or FadeDirection.BottomToTop ? 0 : 1;
        x = _fadeDirection is FadeDirection.Horizontal or FadeDirection.Vertical ? 0.5f : x;
        y = _fadeDirection is FadeDirection.LeftToRight or FadeDirection.RightToLeft or FadeDirection.Horizontal
            ? 1 : 0;

        material.SetVector(dataID, new Vector4(_fade, _position, x, y));
    }

    /// <summary>
    /// Stored as its integer value when serialized, so reordering members changes saved directions;
    /// a new component starts at BottomToTop.
    /// </summary>
    public enum FadeDirection
    {
        BottomToTop,
        TopToBottom,
        LeftToRight,
        RightToLeft,
        Vertical,
        Horizontal
    }
}

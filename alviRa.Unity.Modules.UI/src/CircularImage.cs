/*
 * Image that draws through a shader looked up by name and feeds it two floats, softness and
 * hollowness. When no material is assigned, the material getter builds one private material per
 * instance on first access and hides it from the scene and from saving; OnDestroy destroys only
 * that one. Values reach the material twice: each property setter writes its float at once, and
 * UpdateGeometry writes both again before every geometry rebuild, so serialized values also
 * arrive.
 */
using UnityEngine;
using UnityEngine.UI;

#nullable enable

namespace alviRa.Unity.Modules.UI;

/// <summary> 圆形形Image </summary>
public class CircularImage : Image
{
    [SerializeField] private float _softness;
    [SerializeField] private float _hollowness;

    public float softness
    {
        get => _softness;
        set => SetSoftness(value);
    }

    public float hollowness
    {
        get => _hollowness;
        set => SetHollowness(value);
    }

    public static readonly string shaderName = "alviRa/UGUI/CircularImage";

    private static readonly int softnessID = Shader.PropertyToID("softness");
    private static readonly int hollownessID = Shader.PropertyToID("hollowness");

    public override Material material
    {
        get
        {
            // An assigned material wins and is never destroyed here; the softness and hollowness
            // floats are then written into it.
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
        material.SetFloat(softnessID, _softness);
        material.SetFloat(hollownessID, _hollowness);
        base.UpdateGeometry();
    }

    private void SetSoftness(float value)
    {
        _softness = value;
        material.SetFloat(softnessID, _softness);
    }

    private void SetHollowness(float value)
    {
        _hollowness = value;
        material.SetFloat(hollownessID, _hollowness);
    }
}

/*
 * Writes a float to a named property of a Graphic's material every frame, in edit mode too because
 * of ExecuteAlways, caching the material once found.
 */
using UnityEngine;
using UnityEngine.UI;

#nullable enable

namespace alviRa.Unity.Modules.UI;

[ExecuteAlways] public class GraphicMaterialPropertySetter : MonoBehaviour
{
    public float value;

    public string property = "";

    public Graphic? graphic;

    private Material? mateiral;

    private void Start()
    {
        if (graphic)
            mateiral = graphic!.material;
    }

    private void Update()
    {
        if (!mateiral && graphic)
            mateiral = graphic!.material;
        if (mateiral)
            mateiral!.SetFloat(property, value);
    }
}

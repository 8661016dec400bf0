// Stand-in for TextMeshPro's text information (TMP_TextInfo and its parts): not the package; only the members this
// project calls. TMP_Text fills it when it makes its mesh.
using UnityEngine;

namespace TMPro
{
    public partial class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    public partial struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int lineNumber;
        public int materialReferenceIndex;
        public int vertexIndex;
        public TMP_Vertex vertex_TL;
        public TMP_Vertex vertex_TR;
    }

    public partial struct TMP_Vertex
    {
        public Vector3 position;
    }

    public partial struct TMP_LineInfo
    {
        public float length;
    }

    public partial struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    public enum TMP_VertexDataUpdateFlags
    {
        Colors32 = 16
    }
}

// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI: not the package; only the members this project calls.
// Nothing is drawn: the text mesh is plain data, one quad of fixed size per character, left to right from x = 0,
// a new line after each '\n'. Rich text tags are no characters; a <color=#rrggbb[aa]> tag tints what it holds.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract partial class TMP_Text : MaskableGraphic
    {
        private const float advance = 10f;
        private const float lineHeight = 20f;

        private string m_text;
        private Bounds m_bounds;
        private readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();

        private string PathBelowRoot()
        {
            string path = name;
            for (Transform t = transform.parent; t != null && t.parent != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        public string text
        {
            get => m_text;
            set
            {
                // What the player would read: text set on a text in the scene is printed.
                if (value != m_text && !gameObject.isAsset) System.Console.WriteLine($"Text {PathBelowRoot()}: {value}");
                m_text = value;
                havePropertiesChanged = true;
            }
        }

        public override Color color
        {
            get => base.color;
            set
            {
                base.color = value;
                havePropertiesChanged = true;
            }
        }

        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>When set, the mesh is made again from text and colour before it is next read (the engine does so before drawing).</summary>
        public bool havePropertiesChanged { get; set; } = true;

        public TMP_TextInfo textInfo
        {
            get
            {
                GenerateTextMesh();
                return m_textInfo;
            }
        }

        public Bounds bounds
        {
            get
            {
                GenerateTextMesh();
                return m_bounds;
            }
        }

        /// <summary>The engine uploads the edited vertex data to the drawn mesh; here textInfo is the mesh.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
        }

        private void GenerateTextMesh()
        {
            if (!havePropertiesChanged) return;
            havePropertiesChanged = false;

            string s = m_text ?? "";
            var characters = new List<TMP_CharacterInfo>();
            var colors = new List<Color32>();
            var lines = new List<TMP_LineInfo> { default };
            var tints = new List<Color>();
            float x = 0f, minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;

            for (int i = 0; i < s.Length; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (close > i && ReadTag(s.Substring(i + 1, close - i - 1).ToLowerInvariant(), tints))
                {
                    i = close;
                    continue;
                }

                int line = lines.Count - 1;
                float top = -line * lineHeight;
                float right = s[i] == '\n' ? x : x + advance;
                bool visible = !char.IsWhiteSpace(s[i]);
                characters.Add(new TMP_CharacterInfo
                {
                    isVisible = visible,
                    lineNumber = line,
                    vertexIndex = colors.Count,
                    vertex_TL = new TMP_Vertex { position = new Vector3(x, top, 0f) },
                    vertex_TR = new TMP_Vertex { position = new Vector3(right, top, 0f) },
                });

                // Four vertices (BL, TL, TR, BR) per character; a tint keeps the text's alpha.
                Color tint = color;
                if (tints.Count > 0)
                {
                    tint = tints[tints.Count - 1];
                    tint.a *= color.a;
                }
                for (int v = 0; v < 4; v++) colors.Add(tint);

                if (visible)
                {
                    minX = Mathf.Min(minX, x);
                    maxX = Mathf.Max(maxX, right);
                    minY = Mathf.Min(minY, top - lineHeight);
                    maxY = Mathf.Max(maxY, top);
                }

                if (s[i] == '\n')
                {
                    lines.Add(default);
                    x = 0f;
                }
                else
                {
                    x = right;
                    lines[line] = new TMP_LineInfo { length = x };
                }
            }

            m_textInfo.characterCount = characters.Count;
            m_textInfo.characterInfo = characters.ToArray();
            m_textInfo.lineInfo = lines.ToArray();
            m_textInfo.lineCount = lines.Count;
            m_textInfo.meshInfo = new[] { new TMP_MeshInfo { colors32 = colors.ToArray() } };
            m_bounds = maxX < minX ? default : new Bounds(new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, 0f), new Vector3(maxX - minX, maxY - minY, 0f));
        }

        private static bool ReadTag(string tag, List<Color> tints)
        {
            if (tag.StartsWith("color=#") && (tag.Length == 13 || tag.Length == 15)
                && uint.TryParse(tag.Substring(7), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint rgba))
            {
                if (tag.Length == 13) rgba = rgba << 8 | 0xff;
                tints.Add(new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba));
                return true;
            }

            if (tag == "/color")
            {
                if (tints.Count > 0) tints.RemoveAt(tints.Count - 1);
                return true;
            }

            return tag == "b" || tag == "/b" || tag == "i" || tag == "/i" || tag == "/size" || tag.StartsWith("size=");
        }
    }

    public partial class TextMeshProUGUI : TMP_Text
    {
    }
}

// Stand-in for Unity's Shader, Material, Texture, Texture2D and Sprite: not the engine; only the members this
// project calls, plus the getters that read back what was set. Nothing is drawn: a material keeps its values by
// property ID, and every shader name the project asks for is found.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> propertyIDs = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out Shader shader)) shaders[name] = shader = new Shader { name = name };
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (propertyIDs)
            {
                if (!propertyIDs.TryGetValue(name, out int id)) propertyIDs[name] = id = propertyIDs.Count + 1;
                return id;
            }
        }
    }

    public partial class Material : Object
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public Material(Shader shader) => this.shader = shader;

        public Shader shader { get; }

        public Texture mainTexture
        {
            get => GetTexture(Shader.PropertyToID("_MainTex"));
            set => SetTexture(Shader.PropertyToID("_MainTex"), value);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => values[nameID] = value;
        public void SetTexture(int nameID, Texture value) => values[nameID] = value;

        public float GetFloat(int nameID) => values.TryGetValue(nameID, out object value) ? (float)value : 0f;
        public Vector4 GetVector(int nameID) => values.TryGetValue(nameID, out object value) ? (Vector4)value : default;
        public Texture GetTexture(int nameID) => values.TryGetValue(nameID, out object value) ? (Texture)value : null;
    }

    public partial class Texture : Object
    {
    }

    public partial class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4) { name = "UnityWhite" };

        /// <summary>
        /// The width and height are ignored in this stub, so the texture has no size or pixels,
        /// unlike Unity, which makes a texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public partial class Sprite : Object
    {
        /// <summary>
        /// The texture, rect and pivot are ignored in this stub, so the sprite holds none of them,
        /// unlike Unity, which builds the sprite from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }
}

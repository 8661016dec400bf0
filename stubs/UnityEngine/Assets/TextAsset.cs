// Stand-in for Unity's TextAsset: not the engine; only the members this project calls.
namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }
}

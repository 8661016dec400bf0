// Stand-in for Unity's UnityEngine.AudioClip: not the engine; it holds no samples, only a name and a length.
namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        /// <summary>Length in seconds.</summary>
        public float length { get; private set; }

        private AudioClip() { }

        /// <summary>The asset loader makes clips with this (audio files may be blank placeholders).</summary>
        internal static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }
}

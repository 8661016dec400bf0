using UnityEngine;

namespace alviRa.Unity.Modules.Audio
{
    /// <summary> 背景音乐, 循环播放 </summary>
    public class StandardMusic : SoundPlayer
    {
        public StandardMusic() : base(StandardPlayers.CreateSoundSource("Standard Music"))
        {
            loop = true;
        }
    }

    /// <summary> 音效 </summary>
    public class StandardSound : SoundPlayer
    {
        public StandardSound() : base(StandardPlayers.CreateSoundSource("Standard Sound"))
        {
        }
    }

    /// <summary> 语音 </summary>
    public class StandardVoice : SoundPlayer
    {
        public StandardVoice() : base(StandardPlayers.CreateSoundSource("Standard Voice"))
        {
        }
    }

    internal static class StandardPlayers
    {
        /// <summary>
        /// Players may be made before any module initializes, so each makes its own host object,
        /// kept across scene loads.
        /// </summary>
        internal static SoundSource CreateSoundSource(string name)
        {
            var gameObject = new GameObject(name);
            Object.DontDestroyOnLoad(gameObject);
            return new SoundSource(gameObject.AddComponent<AudioSource>(), 1f);
        }
    }
}

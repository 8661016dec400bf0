/*
 * Exposes the module's single music, sound and voice players through static accessors that look
 * the module up from the runtime on first use and cache it.
 */
using UnityEngine;
using alviRa.Unity;
using alviRa.Unity.Modules.Audio;

namespace MemeWar.Runtime.Modules.Audio
{
    public class AudioModule : AudioModuleBase
    {
        
        private static AudioModule audioModule;
        
        private readonly StandardMusic _music = new();
        private readonly StandardSound _sound = new();
        private readonly StandardVoice _voice = new();
        
        /// <summary>
        /// The first call to any of these three accessors does the lookup, and later calls reuse
        /// the cached instance.
        /// </summary>
        public static StandardMusic music => (audioModule ??= alviRa.Unity.Runtime.GetModule<AudioModule>())._music;
        public static StandardSound sound => (audioModule ??= alviRa.Unity.Runtime.GetModule<AudioModule>())._sound;
        public static StandardVoice voice => (audioModule ??= alviRa.Unity.Runtime.GetModule<AudioModule>())._voice;
    }
}

/*
 * Gives callers a public handle over an internal SoundSource. Its properties pass straight through
 * to the source, and its calls are forwarded. The handle also tracks whether it has been released,
 * and most calls check that flag first and throw once it is set. A SoundPlayerOwner MonoBehaviour
 * collects players and releases each one when its GameObject is destroyed, so a player's lifetime
 * can follow a scene object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace alviRa.Unity.Modules.Audio
{
    /// <summary>
    /// The constructor is internal, so concrete players can only be made inside this assembly.
    /// </summary>
    public abstract class SoundPlayer
    {
        public bool loop
        {
            get => soundSource.loop;
            set => soundSource.loop = value;
        }

        public bool playing => soundSource.playing;

        public float pitch
        {
            get => soundSource.pitch;
            set => soundSource.pitch = value;
        }

        /// <summary>
        /// Set once by Release and never cleared, so a released player stays unusable.
        /// </summary>
        public bool released { get; private set; }

        /// <summary>
        /// This is the logical volume. The AudioSource receives it multiplied by the source's base
        /// volume.
        /// </summary>
        public float volume
        {
            get => soundSource.volume;
            set => soundSource.volume = value;
        }

        private readonly SoundSource soundSource;

        /// <summary>
        /// Marks the source as held by a player and resets it, turning play on awake off and
        /// setting the logical volume to 1.
        /// </summary>
        internal SoundPlayer(SoundSource soundSource)
        {
            this.soundSource = soundSource;
            soundSource.external = true;
            soundSource.Initialize();
        }

        public void Play(AudioClip audioClip)
        {
            soundSource.Play(audioClip);
        }

        public void Play(AudioClip audioClip, float volume)
        {
            soundSource.Play(audioClip, volume);
        }

        public async Task PlayWithFadein(AudioClip audioClip, float fadein)
        {
            SecurityCheck(nameof(PlayWithFadein));
            await soundSource.PlayWithFadein(audioClip, fadein);
        }

        public async Task PlayWithFadein(AudioClip audioClip, float fadein, float volume)
        {
            SecurityCheck(nameof(PlayWithFadein));
            await soundSource.PlayWithFadein(audioClip, fadein, volume);
        }

        public void Stop()
        {
            SecurityCheck(nameof(Stop));
            soundSource.Stop();
        }

        public void Pause()
        {
            SecurityCheck(nameof(Pause));
            soundSource.Pause();
        }

        public void Unpause()
        {
            SecurityCheck(nameof(Unpause));
            soundSource.Unpause();
        }

        public async Task Stop(float fadeout)
        {
            SecurityCheck(nameof(Stop));
            await soundSource.Stop(fadeout);
        }

        public async Task Pause(float fadeout)
        {
            SecurityCheck(nameof(Pause));
            await soundSource.Pause(fadeout);
        }

        public async Task Unpause(float fadein)
        {
            SecurityCheck(nameof(Unpause));
            await soundSource.Unpause(fadein);
        }

        /// <summary>
        /// Stop runs before released is set, because Stop's check would throw afterwards. A second
        /// call returns early, so releasing twice is harmless.
        /// </summary>
        public virtual void Release()
        {
            if (released)
            {
                return;
            }
            Stop();
            released = true;
            // Clears the flag the constructor set, handing the source back.
            soundSource.external = false;
        }

        public AudioSource GetAudioSource()
        {
            SecurityCheck(nameof(GetAudioSource));
            return soundSource.audioSource;
        }

        /// <summary>
        /// Throws a plain Exception that names the called method and the concrete player type.
        /// </summary>
        private void SecurityCheck(string caller)
        {
            if (released)
            {
                throw new Exception($"SoundPlayer.{caller} 不能对已被释放的 {GetType().Name} 做任何操作!");
            }
        }
    }

    internal class SoundPlayerOwner : MonoBehaviour
    {
        private List<SoundPlayer> soundPlayerList;

        /// <summary>
        /// A player already in the list is ignored, so each one is released once per owner.
        /// </summary>
        public void AddSoundPlayer(SoundPlayer soundPlayer)
        {
            if (soundPlayerList.Contains(soundPlayer))
            {
                return;
            }
            soundPlayerList.Add(soundPlayer);
        }

        private void Awake()
        {
            soundPlayerList = new List<SoundPlayer>();
        }

        private void OnDestroy()
        {
            // Guards against the list never having been created by Awake.
            if (soundPlayerList == null)
            {
                return;
            }
            foreach (SoundPlayer soundPlayer in soundPlayerList)
            {
                soundPlayer.Release();
            }
        }
    }
}

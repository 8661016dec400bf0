/*
 * Drives one Unity AudioSource with a logical volume, which is multiplied by a base volume before
 * it reaches the source. On top of the plain calls it adds faded stop, pause, unpause and play.
 * Fades run as coroutines kept in a single field, and each action stops the current fade first, so
 * at most one is active. Faded methods await the coroutine they start. The fade routines end by
 * calling the plain Stop or Pause, or begin with Play or Unpause.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using static alviRa.Unity.Math;

namespace alviRa.Unity.Modules.Audio
{
    internal class SoundSource
    {
        public bool loop
        {
            get => audioSource.loop;
            set => audioSource.loop = value;
        }

        public bool playing => audioSource.isPlaying;

        public float pitch
        {
            get => audioSource.pitch;
            set => audioSource.pitch = value;
        }

        public float volume
        {
            get => _volume;
            set => SetVolume(value);
        }

        public AudioClip audioClip
        {
            get => audioSource.clip;
            set => audioSource.clip = value;
        }

        /// <summary>
        /// Set while a SoundPlayer holds this source and cleared on release. Nothing in this class
        /// reads it.
        /// </summary>
        internal bool external;

        internal readonly AudioSource audioSource;

        private float _volume = 1;

        /// <summary>
        /// A multiplier applied to every value written to the AudioSource. It changes only through
        /// UpdateBaseVolume.
        /// </summary>
        private float baseVolume;

        private Coroutine coroutine;

        public SoundSource(AudioSource audioSource, float baseVolume)
        {
            this.baseVolume = baseVolume;
            this.audioSource = audioSource;
        }

        public void Play()
        {
            audioSource.Play();
        }

        /// <summary>
        /// Stops first, so a running fade ends and the AudioSource regains the logical volume
        /// before the new clip starts.
        /// </summary>
        public void Play(AudioClip audioClip)
        {
            Stop();
            this.audioClip = audioClip;
            Play();
        }

        public void Play(AudioClip audioClip, float volume)
        {
            this.volume = volume;
            Play(audioClip);
        }

        public void Stop()
        {
            audioSource.Stop();
            // A faded stop leaves the AudioSource at 0, so the logical volume is set back for the
            // next play.
            UpdateVolumeToAudioSource(volume);
            // Every action stops any running fade, so a fade started earlier cannot overwrite the
            // volume or stop or pause the sound later. Here it comes last, because code awaiting
            // the fade resumes inside this call and must act after the stop.
            coroutine?.Stop();
        }

        public void Pause()
        {
            audioSource.Pause();
            UpdateVolumeToAudioSource(volume);
            coroutine?.Stop();
        }

        public void Unpause()
        {
            coroutine?.Stop();
            audioSource.UnPause();
        }

        /// <summary>
        /// When nothing is playing, the call only ends any running fade and starts no coroutine.
        /// </summary>
        public async Task Stop(float fadeout)
        {
            coroutine?.Stop();
            if (!playing)
            {
                return;
            }
            coroutine = CoroutineStarter.Start(FadeoutToStopProcess(fadeout));
            await coroutine;
        }

        public async Task Pause(float fadeout)
        {
            coroutine?.Stop();
            if (!playing)
            {
                return;
            }
            coroutine = CoroutineStarter.Start(FadeoutToPauseProcess(fadeout));
            await coroutine;
        }

        /// <summary>
        /// The check is inverted here: a sound that is already playing is not faded in again.
        /// </summary>
        public async Task Unpause(float fadein)
        {
            coroutine?.Stop();
            if (playing)
            {
                return;
            }
            coroutine = CoroutineStarter.Start(FadeinFromUnpauseProcess(fadein));
            await coroutine;
        }

        public async Task PlayWithFadein(AudioClip audioClip, float fadein)
        {
            Stop();
            this.audioClip = audioClip;
            coroutine = CoroutineStarter.Start(FadeinFromPlayProcess(fadein));
            await coroutine;
        }

        /// <summary>
        /// The new logical volume is set first, so it becomes the fade's target.
        /// </summary>
        public async Task PlayWithFadein(AudioClip audioClip, float fadein, float volume)
        {
            this.volume = volume;
            await PlayWithFadein(audioClip, fadein);
        }

        /// <summary>
        /// Reapplies the current logical volume so the new multiplier is heard at once. For
        /// example, volume 0.5 with base 0.8 writes 0.4.
        /// </summary>
        internal void UpdateBaseVolume(float baseVolume)
        {
            this.baseVolume = baseVolume;
            UpdateVolumeToAudioSource(volume);
        }

        private void SetVolume(float volume)
        {
            _volume = volume;
            UpdateVolumeToAudioSource(volume);
        }

        private void UpdateVolumeToAudioSource(float volume)
        {
            audioSource.volume = volume * baseVolume;
        }

        protected internal virtual void Initialize()
        {
            audioSource.playOnAwake = false;
            SetVolume(1f);
        }

        /// <summary>
        /// Counts real time with unscaledDeltaTime, so the fade keeps going when Time.timeScale is
        /// 0. The logical volume is read every frame, so changing the volume mid-fade moves the
        /// start point. With a fadeout of 0 or less the loop is skipped and the volume drops
        /// straight to 0.
        /// </summary>
        private IEnumerator FadeoutProcess(float fadeout)
        {
            for (float time = 0; time < fadeout; time += Time.unscaledDeltaTime)
            {
                UpdateVolumeToAudioSource(Lerp(volume, 0, time / fadeout));
                yield return null;
            }
            // The loop exits before time reaches fadeout, so the last step may still be above 0.
            // This line writes the exact end value.
            UpdateVolumeToAudioSource(0);
        }

        private IEnumerator FadeinProcess(float fadein)
        {
            for (float time = 0; time < fadein; time += Time.unscaledDeltaTime)
            {
                UpdateVolumeToAudioSource(Lerp(0, volume, time / fadein));
                yield return null;
            }
            // Likewise ends exactly on the logical volume.
            UpdateVolumeToAudioSource(volume);
        }

        private IEnumerator FadeoutToStopProcess(float fadeout)
        {
            yield return FadeoutProcess(fadeout);
            // Stop ends the coroutine that runs this routine, so it is the last step.
            Stop();
        }

        private IEnumerator FadeoutToPauseProcess(float fadeout)
        {
            yield return FadeoutProcess(fadeout);
            // Pause restores the logical volume on the paused source, so a later plain Unpause is
            // heard at full level.
            Pause();
        }

        private IEnumerator FadeinFromPlayProcess(float fadein)
        {
            // Playback starts before the first fade step, and that step writes 0 in the same
            // frame.
            Play();
            yield return FadeinProcess(fadein);
        }

        private IEnumerator FadeinFromUnpauseProcess(float fadein)
        {
            // Resumes, then the fade starts from 0 in this same frame and rises to the logical
            // volume.
            Unpause();
            yield return FadeinProcess(fadein);
        }
    }
}

/*
 * Makes the source fully 3D, with linear rolloff between 0 and 100 distance units, and exposes
 * both distances as properties.
 */
using UnityEngine;

namespace alviRa.Unity.Modules.Audio
{
    internal class SoundSource3D : SoundSource
    {
        public float minDistance
        {
            get => audioSource.minDistance;
            set => audioSource.minDistance = value;
        }

        public float maxDistance
        {
            get => audioSource.maxDistance;
            set => audioSource.maxDistance = value;
        }

        public SoundSource3D(AudioSource audioSource, float baseVolume) : base(audioSource, baseVolume)
        {
        }

        /// <summary>
        /// Runs the base reset first and then replaces the spatial settings, so each call restores
        /// these defaults.
        /// </summary>
        protected internal override void Initialize()
        {
            base.Initialize();
            audioSource.minDistance = 0;
            audioSource.maxDistance = 100;
            audioSource.spatialBlend = 1f;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
        }
    }
}

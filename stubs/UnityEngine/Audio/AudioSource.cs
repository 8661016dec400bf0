// Stand-in for Unity's UnityEngine.AudioSource: not the engine; it plays nothing. It keeps Unity's bookkeeping
// (a clip plays until its length has run, unless it loops; paused playback resumes where it was) and prints
// which clip starts and at what volume.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public partial class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> playingSources = new List<AudioSource>();

        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;
        [NonSerialized] private float playedTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        /// <summary>False while paused, as in Unity.</summary>
        public bool isPlaying => playing && !paused;

        static AudioSource() => StandIn.onEndOfFrame += Advance;

        /// <summary>Starts the clip from its beginning; without a clip nothing plays.</summary>
        public void Play()
        {
            if (clip == null) return;
            playedTime = 0f;
            paused = false;
            if (!playing) playingSources.Add(this);
            playing = true;
            Console.WriteLine($"Audio: play {clip.name} at volume {volume.ToString("0.00", CultureInfo.InvariantCulture)}");
        }

        public void Stop()
        {
            playing = paused = false;
            playedTime = 0f;
            playingSources.Remove(this);
        }

        public void Pause() => paused = playing;

        public void UnPause() => paused = false;

        /// <summary>Audio runs in real time, so the unscaled frame time counts, at the pitch's speed.</summary>
        private static void Advance(float deltaTime)
        {
            foreach (AudioSource source in playingSources.ToArray())
            {
                if (!IsAlive(source) || source.clip == null)
                {
                    source.Stop();
                    continue;
                }
                if (source.paused) continue;
                source.playedTime += deltaTime * source.pitch;
                if (source.playedTime < source.clip.length) continue;
                if (!source.loop) source.Stop();
                else source.playedTime = source.clip.length > 0f ? source.playedTime % source.clip.length : 0f;
            }
        }
    }
}

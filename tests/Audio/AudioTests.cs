using System;
using System.Reflection;
using System.Threading.Tasks;
using alviRa.Unity.Modules.Audio;
using UnityEngine;
using Xunit;

namespace Tests.Audio
{
    public class AudioTests
    {
        // Awaited fades resume through the frame loop's context, as in Unity.
        public AudioTests() => StandIn.Install();

        // The asset loader's way to make a clip.
        private static AudioClip Clip(float length) =>
            (AudioClip)typeof(AudioClip).GetMethod("Create", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { "clip", length });

        /// <summary>
        /// The clips last 1 s. After 5 frames of 0.1 s (0.5 s) all three players are playing at
        /// 0.5. After 10 more frames (1.5 s in total) only the music player is still playing,
        /// because it loops.
        /// </summary>
        [Fact]
        public void EachChannelPlaysItsClipAndOnlyMusicLoops()
        {
            SoundPlayer[] players = { new StandardMusic(), new StandardSound(), new StandardVoice() };
            foreach (SoundPlayer player in players) player.Play(Clip(1f), 0.5f);

            Frames.Run(5);
            Assert.All(players, p => Assert.True(p.playing));
            Assert.All(players, p => Assert.Equal(0.5f, p.GetAudioSource().volume));
            Frames.Run(10);

            Assert.True(players[0].playing);
            Assert.False(players[1].playing);
            Assert.False(players[2].playing);
            players[0].Release();
        }

        [Fact]
        public void MusicFadesInToItsVolume()
        {
            var music = new StandardMusic();
            // The fade-in lasts 1 s and ends at 0.8. Five frames of 0.1 s is about half way, so
            // the volume is checked only within 0.2 to 0.6, around 0.4.
            Task task = music.PlayWithFadein(Clip(10f), 1f, 0.8f);
            AudioSource source = music.GetAudioSource();

            Frames.Run(5);
            Assert.True(music.playing);
            Assert.InRange(source.volume, 0.2f, 0.6f);
            Assert.False(task.IsCompleted);
            // Frames.Until steps frames of 0.05 s and throws a TimeoutException if the fade is not
            // done within 2 s of frames.
            Frames.Until(() => task.IsCompleted, 2f);

            Assert.Equal(0.8f, source.volume);
            Assert.Equal(0.8f, music.volume);
            music.Release();
        }

        [Fact]
        public void AFadedStopEndsSilentAndTheNextPlayHasTheVolumeAgain()
        {
            var music = new StandardMusic();
            music.Play(Clip(10f), 0.6f);
            // Stop(1f) fades out over one second, and the player keeps playing until its task
            // completes.
            Task task = music.Stop(1f);
            AudioSource source = music.GetAudioSource();

            Frames.Run(5);
            Assert.True(music.playing);
            Assert.InRange(source.volume, 0.1f, 0.5f);
            Frames.Until(() => task.IsCompleted, 2f);
            Assert.False(music.playing);

            // Play without a volume is expected to use the 0.6 given earlier, not the 0 the
            // fade-out left.
            music.Play(Clip(10f));
            Assert.True(music.playing);
            Assert.Equal(0.6f, source.volume);

            // Code that awaits the faded stop starts the next track after the stop is done.
            Task next = StopThenFadein();
            // Stop and then fade-in take about 2 s, so 4 s of frames leaves margin. The 5 frames
            // after that check that the volume stays at 0.6.
            Frames.Until(() => next.IsCompleted, 4f);
            Frames.Run(5);
            Assert.True(music.playing);
            Assert.Equal(0.6f, source.volume);
            music.Release();

            async Task StopThenFadein()
            {
                await music.Stop(1f);
                await music.PlayWithFadein(Clip(10f), 1f);
            }
        }

        [Fact]
        public void AFadedPauseUnpausesWithAFadeOrAtOnceAtItsVolume()
        {
            var music = new StandardMusic();
            music.Play(Clip(10f), 0.6f);
            AudioSource source = music.GetAudioSource();
            // Pause(0.5f) fades out first, so playing turns false only once its task completes.
            Task pause = music.Pause(0.5f);
            Frames.Until(() => pause.IsCompleted, 2f);
            Assert.False(music.playing);

            // Unpause(1f) resumes at once and fades from silence back to the 0.6 set by Play.
            Task unpause = music.Unpause(1f);
            Frames.Run(5);
            Assert.True(music.playing);
            Assert.InRange(source.volume, 0.1f, 0.5f);
            Frames.Until(() => unpause.IsCompleted, 2f);
            Assert.Equal(0.6f, source.volume);

            // After an awaited faded pause, a plain Unpause is expected to restore 0.6 at once,
            // with no fade.
            pause = PauseThenUnpause();
            Frames.Until(() => pause.IsCompleted, 2f);
            Assert.True(music.playing);
            Assert.Equal(0.6f, source.volume);
            music.Release();

            async Task PauseThenUnpause()
            {
                await music.Pause(0.5f);
                music.Unpause();
            }
        }

        [Fact]
        public void AStartedActionCancelsTheRunningFade()
        {
            var music = new StandardMusic();
            music.Play(Clip(10f), 0.6f);
            Task fade = music.Stop(1f);
            Frames.Run(3);

            // The pause starts 3 frames (0.3 s) into the 1 s faded stop. The stop's task still
            // completes within 2 s of frames, but it must not stop the player or leave the volume
            // lowered. After Unpause and 20 frames (2 s), the music plays at 0.6.
            music.Pause();
            Frames.Until(() => fade.IsCompleted, 2f);
            music.Unpause();
            Frames.Run(20);

            Assert.True(music.playing);
            Assert.Equal(0.6f, music.GetAudioSource().volume);
            music.Release();
        }

        [Fact]
        public void AReleasedPlayerRefusesUse()
        {
            var voice = new StandardVoice();
            voice.Play(Clip(10f));
            voice.Release();
            // A second Release must not throw.
            voice.Release();

            Assert.False(voice.playing);
            Assert.True(voice.released);
            // After release, the synchronous calls throw, while the async fade methods return a
            // faulted task instead of throwing.
            Assert.ThrowsAny<Exception>(() => voice.Stop());
            Assert.ThrowsAny<Exception>(() => voice.GetAudioSource());
            Assert.True(voice.PlayWithFadein(Clip(1f), 1f).IsFaulted);
            Assert.True(voice.Unpause(1f).IsFaulted);
        }
    }
}

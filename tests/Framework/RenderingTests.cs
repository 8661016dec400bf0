/*
 * Tests the fixed-aspect letterboxing of the runtime screen, its resolution-change event and the
 * game-time video player. Screen sizes come from StandIn.Resize, and frames are advanced by
 * Frames.Run and Frames.Until. The constructor gives each test a fresh main camera on a 2000×1000
 * screen. Dispose disables fixed aspect, destroys that camera, gives the demoted cameras their tag
 * back and restores 1920×1080, because the screen object is shared runtime state that outlives
 * each test.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using alviRa.Unity;
using alviRa.Unity.Rendering.URP;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;
using VideoPlayer = alviRa.Unity.VideoPlayer;

namespace Tests.Framework
{
    public class RenderingTests : IDisposable
    {
        /// <summary>
        /// Taken from the shared runtime, so any fixed-aspect setting a test leaves on would carry
        /// into later tests unless Dispose turns it off.
        /// </summary>
        private readonly alviRa.Unity.Rendering.Screen screen = Runtime.render.screen;
        private readonly Camera camera;
        private readonly List<Camera> otherMainCameras = new List<Camera>();

        /// <summary>
        /// Each camera that Camera.main returns is untagged, so the next lookup finds another one;
        /// when none remains, the camera created below is the only main camera.
        /// </summary>
        public RenderingTests()
        {
            // Main cameras other tests left in the scene step aside while these run.
            for (Camera other; (other = Camera.main) != null; other.tag = "Untagged") otherMainCameras.Add(other);
            camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            StandIn.Resize(2000, 1000);
        }

        public void Dispose()
        {
            screen.DisableFixedAspect();
            Object.DestroyImmediate(camera.gameObject);
            // The Unity bool check skips cameras destroyed while the test ran.
            otherMainCameras.ForEach(other => { if (other) other.tag = "MainCamera"; });
            StandIn.Resize(1920, 1080);
        }

        [Fact]
        public void FixedAspectLetterboxesTheMainCameraAndFollowsResolution()
        {
            Assert.Same(camera, Camera.main);
            screen.EnableFixedAspect(1f);
            // Aspect 1 on 2000×1000 gives a centred 1000×1000 area, so the side bars are 500 px
            // each: x = 500/2000 = 0.25 and width = 0.5.
            Assert.Equal(new Rect(0.25f, 0f, 0.5f, 1f), camera.rect);
            Assert.Equal(new Vector2Int(1000, 1000), screen.renderResolution);
            // The screen x of 600 minus the 500 px left bar gives 100; y stays 10 because there is
            // no bar above or below.
            Assert.Equal(new Vector2(100, 10), screen.ScreenPointToRenderArea(new Vector2(600, 10)));

            StandIn.Resize(1000, 2000);
            // The resize is only picked up after a frame. A portrait 1000×2000 screen moves the
            // bars to the top and bottom: y = 0.25, height = 0.5.
            Frames.Run(1);
            Assert.Equal(new Rect(0f, 0.25f, 1f, 0.5f), camera.rect);

            // A zero aspect is rejected, and the earlier fixed aspect of 1 stays enabled.
            Assert.Throws<Exception>(() => screen.EnableFixedAspect(0f));
            Assert.True(screen.fixedAspectEnabled);

            screen.DisableFixedAspect();
            StandIn.Resize(2000, 1000);
            Frames.Run(1);
            Assert.Equal(new Rect(0f, 0f, 1f, 1f), camera.rect);
            Assert.Equal(new Vector2Int(2000, 1000), screen.renderResolution);
            Assert.Equal(new Vector2(600, 10), screen.ScreenPointToRenderArea(new Vector2(600, 10)));
        }

        [Fact]
        public void URPExecutorAlsoSizesStackedCameras()
        {
            Camera overlay = new GameObject("Overlay").AddComponent<Camera>();
            camera.GetUniversalAdditionalCameraData().cameraStack.Add(overlay);

            // The URP renderer applies the letterbox rect to every camera in the base camera's
            // stack as well.
            screen.EnableFixedAspect(1f, new URPFixedAspectRenderer());
            Assert.Equal(new Rect(0.25f, 0f, 0.5f, 1f), camera.rect);
            Assert.Equal(new Rect(0.25f, 0f, 0.5f, 1f), overlay.rect);
            // Dispose only removes the main camera, so the overlay is destroyed here.
            Object.DestroyImmediate(overlay.gameObject);
        }

        [Fact]
        public void ResolutionChangesAreReportedOnceWhileSomeoneListens()
        {
            var seen = new List<Vector2Int>();
            Action<Vector2Int> listener = seen.Add;
            screen.onResolutionChanged += listener;
            // The odd sizes differ from every earlier size, and two frames per size show that each
            // change is reported only once.
            StandIn.Resize(801, 601);
            Frames.Run(2);
            StandIn.Resize(1025, 769);
            Frames.Run(2);
            screen.onResolutionChanged -= listener;
            // This change comes after the listener is removed, so it must not appear in seen.
            StandIn.Resize(641, 481);
            Frames.Run(1);
            Assert.Equal(new[] { new Vector2Int(801, 601), new Vector2Int(1025, 769) }, seen);
        }

        [Fact]
        public void VideoPlayReturnsWhenTheClipEndsOrOnStop()
        {
            // In game-time mode, playback advances with the frame times given to Frames.
            var player = new VideoPlayer(VideoTimeUpdateMode.GameTime);
            var clip = new VideoClip { length = 0.5 };

            Task play = player.Play(clip);
            Assert.True(player.playing && player.videoCamera.enabled);
            // Three frames of 0.1 s make 0.3 s, which is less than the 0.5 s clip, so the play
            // task is still pending.
            Frames.Run(3, 0.1f);
            Assert.False(play.IsCompleted);
            Frames.Until(() => play.IsCompleted, 1f, 0.1f);
            Assert.False(player.playing || player.videoCamera.enabled);

            // The next Play waits for its own end; Stop ends it early.
            play = player.Play(clip);
            Frames.Run(1, 0.1f);
            Assert.False(play.IsCompleted);
            // Stop completes the pending play task before the clip reaches its end.
            player.Stop();
            Frames.Until(() => play.IsCompleted, 0.2f, 0.1f);
            Assert.False(player.playing);
            player.Release();
        }
    }
}

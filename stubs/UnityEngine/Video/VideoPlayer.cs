// Stand-in for Unity's UnityEngine.Video (VideoPlayer, VideoClip): not the engine; only the members this
// project calls. No frames are decoded: a playing clip advances its time and reaches its end after its length.
namespace UnityEngine.Video
{
    public enum VideoTimeUpdateMode
    {
        DSPTime,
        GameTime,
        UnscaledGameTime,
        Timeline
    }

    public enum VideoRenderMode
    {
        CameraFarPlane,
        CameraNearPlane,
        RenderTexture,
        MaterialOverride,
        APIOnly
    }

    public partial class VideoClip : Object
    {
        /// <summary>Length in seconds.</summary>
        public double length { get; set; }
    }

    public partial class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Raised when the clip has played to its end.</summary>
        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        public VideoTimeUpdateMode timeUpdateMode { get; set; } = VideoTimeUpdateMode.GameTime;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
        public Camera targetCamera { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        private double playedTime;

        public void Play() => isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
            playedTime = 0;
        }

        private void Update()
        {
            if (!isPlaying || clip == null) return;
            playedTime += timeUpdateMode == VideoTimeUpdateMode.GameTime ? Time.deltaTime : Time.unscaledDeltaTime;
            if (playedTime < clip.length) return;
            // Not looping: playback stops at the end.
            isPlaying = false;
            playedTime = 0;
            loopPointReached?.Invoke(this);
        }
    }
}

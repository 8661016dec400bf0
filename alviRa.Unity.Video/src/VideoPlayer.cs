/*
 * Plays a video clip full-screen through its own camera and lets callers await the end of
 * playback. A GameObject holding a camera and a Unity video player is built the first time the
 * camera is accessed. Play enables the camera, starts the clip, awaits a coroutine until the
 * end-of-clip event sets a flag, then stops and resets. Stop calls Stop on that coroutine, and
 * Release also destroys the object.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Video;

namespace alviRa.Unity
{
	public class VideoPlayer
	{
		public bool playing { get; private set; } = false;
		private bool playCompleted = false;
		private GameObject gameObject = null;
		private Camera _videoCamera = null;
		public Camera videoCamera => GetVideoCamera();
		private Coroutine waitCoroutine;
		
		private UnityEngine.Video.VideoPlayer videoPlayer;
		/// <summary>
		/// Kept so a player rebuilt after Release uses the mode asked for at construction.
		/// </summary>
		private UnityEngine.Video.VideoTimeUpdateMode? videoTimeUpdateMode;

		public VideoPlayer() { }

		public VideoPlayer(UnityEngine.Video.VideoTimeUpdateMode videoTimeUpdateMode)
		{
			// The mode field is still null here, so TryInitialize cannot apply it and the next
			// line sets it directly.
			TryInitialize();
			videoPlayer.timeUpdateMode = videoTimeUpdateMode;
			this.videoTimeUpdateMode = videoTimeUpdateMode;
		}
		
		
		public async Task Play(VideoClip videoClip)
		{
			if (playing) 
				return;
			
			// Reading videoCamera runs TryInitialize, so videoPlayer exists before the next line
			// uses it.
			videoCamera.enabled = true;
			videoPlayer.clip = videoClip;
			videoPlayer.Play();
			playing = true;
			
			await (waitCoroutine = Coroutine.WaitUntilTrue(() => playCompleted));
			
			videoPlayer.Stop();
			videoCamera.enabled = false;
			// Cleared so the next Play waits for its own clip's end.
			playCompleted = false;
			playing = false;
		}

		public void Stop()
		{
			waitCoroutine?.Stop();
		}

		public void Release()
		{
			Stop();
			if (gameObject != null)
				UnityEngine.Object.Destroy(gameObject);
		}
		
		private void TryInitialize()
		{
			// Unity reports a destroyed object as false, so after Release a fresh object is built.
			if (gameObject)
				return;
			
			gameObject = new GameObject("Video Player");
			gameObject.transform.position = new Vector3(0,-1000,0);
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			_videoCamera = gameObject.AddComponent<Camera>();
			_videoCamera.depth = 100;
			_videoCamera.enabled = false;
			_videoCamera.clearFlags = CameraClearFlags.SolidColor;
			_videoCamera.cullingMask = 1;
			_videoCamera.farClipPlane = 1;
			_videoCamera.nearClipPlane = 0;
			_videoCamera.orthographic = true;
			_videoCamera.backgroundColor = Color.black;
			videoPlayer = gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
			videoPlayer.renderMode = VideoRenderMode.CameraNearPlane;
			videoPlayer.playOnAwake = false;
			videoPlayer.targetCamera = _videoCamera;
			videoPlayer.loopPointReached += _ => playCompleted = true;
			if (videoTimeUpdateMode.HasValue)
				videoPlayer.timeUpdateMode = videoTimeUpdateMode.Value;
		}

		private Camera GetVideoCamera()
		{
			TryInitialize();
			return _videoCamera;
		}
	}
}

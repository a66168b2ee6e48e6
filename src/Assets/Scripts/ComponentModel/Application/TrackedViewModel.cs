/*
 * Holds the state of the currently tracked target: the matched albums, the selected album and its
 * downloaded icon, the bookmark flag, and Everyplay screen recording. Recording is set up only
 * when the application reaches Loaded on a supported device. After that, Everyplay callbacks set
 * IsRecording, run a progress coroutine that stops recording at the configured length, and queue
 * events for recording begin, progress, the newest recorded file path and the thumbnail. Selecting
 * an album cancels any running icon download and starts a new one. When the target is destroyed or
 * errors, the textures it owns are destroyed and all of this state is cleared.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Vuforia;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Messages.Response;
using Ixvalin.Networking.Policy;
using Debug = UnityEngine.Debug;
using EventArgs = Ixvalin.ComponentModel.EventSystem.EventArgs;

namespace Ixvalin.ComponentModel
{
	public sealed class TrackedViewModel : TargetViewModel
	{
		#region Configurations

		/// <summary>
		/// Also the divisor in TickRecording; a value of zero or less skips the loop, so progress
		/// jumps to 1 and recording stops on the first tick.
		/// </summary>
		[Configurable("recording.maxlength")] // Recording length in seconds
		float _recordingLength;
		[Configurable("recording.motionfactor")]
		int _motionFactor;

		[Configurable("recording.fps")]
		int _fps;

		/// <summary>
		/// When null or empty, each recording allocates its own thumbnail texture and asks
		/// Everyplay for a frame one second after start.
		/// </summary>
		[Configurable("recording.thumbnail", false)] // Use procedure thumbnail when it's not specified
		string _defaultThumbnail;

		#endregion

		#region States

		Texture2D _thumbTexture;
		bool _bookmarkState;
		bool _isRecordingSupported;
		bool _isRecording;
		float _recordingProgress;

		/// <summary>
		/// Allocated on each recording start, handed to Everyplay as the thumbnail target, and
		/// destroyed when the target is destroyed or errors.
		/// </summary>
		Texture2D _recordingThumb;
		Coroutine _recordingCoroutine;
		Coroutine _downloadCoroutine;
		IEnumerator _download;

		RecoAlbum[] _albums;
		RecoAlbum _currentAlbum;

		#endregion

		#region Properties

		public RecoAlbum[] Albums {
			get { return _albums; }
			private set {
				// Reference comparison: only a different array instance raises the change.
				if (_albums == value)
					return;

				_albums = value;
				OnPropertyChanged("Albums");
			}
		}

		public RecoAlbum CurrentAlbum {
			get { return _currentAlbum; }
			private set {
				if (_currentAlbum == value)
					return;

				_currentAlbum = value;
				OnPropertyChanged("CurrentAlbum");

				// Download thumbnail
				if (_downloadCoroutine != null) {
					StopCoroutine(_downloadCoroutine);
					((IDisposable)_download).Dispose();
				}
				// Selecting null cancels the download but leaves the current ThumbTexture in
				// place.
				if (value != null)
					_downloadCoroutine = StartCoroutine(_download = DownloadAlbumThumb(value));
			}
		}

		public Texture2D ThumbTexture {
			get { return _thumbTexture; }
			private set {
				if (_thumbTexture == value)
					return;

				_thumbTexture = value;
				OnPropertyChanged("ThumbTexture");
			}
		}

		public bool BookmarkState {
			get { return _bookmarkState; }
			private set {
				if (_bookmarkState == value)
					return;

				_bookmarkState = value;
				OnPropertyChanged("BookmarkState");
			}
		}

		public bool IsRecordingSupported {
			get { return _isRecordingSupported; }
			private set {
				_isRecordingSupported = value;
				OnPropertyChanged("IsRecordingSupported");
			}
		}

		public bool IsRecording {
			get { return _isRecording; }
			private set {
				_isRecording = value;
				OnPropertyChanged("IsRecording");
			}
		}

		public float RecordingProgress {
			get { return _recordingProgress; }
			set
			{
				// Changes within float.Epsilon are dropped, so an unchanged value sends no
				// notification and no event.
				if (Math.Abs(_recordingProgress - value) < float.Epsilon)
					return;

				_recordingProgress = value;
				OnPropertyChanged("RecordingProgress");

				// Each accepted change also queues a progress event carrying the value, which
				// happens every frame while TickRecording runs.
				EventDispatcher.QueueEvent<ApplicationEvent>(this, ApplicationEvent.RecordingProgressChanged, value);
			}
		}

		#endregion

		#region Construction

		public TrackedViewModel()
		{
		}

		#endregion

		#region Inheritance

		protected override void OnTargetStateChanged(TargetState state)
		{
			base.OnTargetStateChanged(state);

			switch (state) {
			case TargetState.Destroyed:
			case TargetState.Error:
				// Unity objects convert to false once destroyed or null, so only live textures are
				// destroyed here.
				if (ThumbTexture)
					GameObject.Destroy(ThumbTexture);
				if (_recordingThumb)
					GameObject.Destroy(_recordingThumb);
				_recordingThumb = null;

				ThumbTexture = null;
				BookmarkState = false;

				Albums = null;
				// Setting CurrentAlbum to null also cancels any running icon download through its
				// setter.
				CurrentAlbum = null;
				break;
			}
		}

		protected override void OnApplicationStateChanged(ApplicationState state)
		{
			base.OnApplicationStateChanged(state);

			switch (state) {
			case ApplicationState.Loaded:
				// Without support, the Everyplay handlers are never subscribed, so none of the
				// recording callbacks below can fire.
				if (!Everyplay.IsSupported()) {
					Debug.LogWarning("Screen recording is not supported on this device");
					IsRecordingSupported = false;
					break;
				}

				Everyplay.SetLowMemoryDevice(true);
				Everyplay.SetMotionFactor(_motionFactor);
				Everyplay.SetTargetFPS(_fps);
				Everyplay.ReadyForRecording += OnReadyForRecording;
				Everyplay.RecordingStarted += OnRecordingStarted;
				Everyplay.RecordingStopped += OnRecordingStopped;
				Everyplay.ThumbnailTextureReady += OnThumbnailTextureReady;
				Everyplay.Initialize();

				IsRecordingSupported = true;
				break;
			}
		}

		#endregion

		#region Application Events and Commands

		[EventCallback(ApplicationEvent.AlbumSelected)]
		[EventCallback(ApplicationCommand.SwitchAlbum)]
		void OnAlbumSelected(EventArgs args)
		{
			CurrentAlbum = (RecoAlbum)args.Data;

			// Queues Resumed after the album is set; TrackingViewModel handles Resumed by
			// restarting the camera if it is paused.
			EventDispatcher.QueueEvent<ApplicationEvent>(this, ApplicationEvent.Resumed);
		}

		[EventCallback(ApplicationEvent.CheckBookmarkStateComplete)]
		void OnCheckBookmarkStateComplete(bool value)
		{
			BookmarkState = value;
		}

		[EventCallback(ApplicationCommand.ToggleRecording)]
		void OnToggleRecording()
		{
			if (!Everyplay.IsSupported())
				return;

			// IsRecording changes only in the Everyplay start and stop callbacks, so this toggle
			// follows the recorder's reported state, not the last command.
			if (IsRecording)
				Everyplay.StopRecording();
			else
				Everyplay.StartRecording();
		}

		[EventCallback(ApplicationEvent.RecordingBegin)]
		IEnumerator OnRecordingBegin()
		{
			// Only when no default thumbnail is configured; the one-second wait comes before
			// TakeThumbnail fills _recordingThumb.
			if (string.IsNullOrEmpty(_defaultThumbnail)) {
				// Wait for a second to make sure the video was recorded
				yield return new WaitForSeconds(1f);
				Everyplay.TakeThumbnail();
			}
		}

		[EventCallback(ApplicationEvent.RequestMatchesComplete)]
		void OnMatchesFound(GetMatches matches)
		{
			Albums = matches.Albums;
		}

		#endregion

		#region Cool Toys

		void OnRecordingStopped()
		{
			Debug.Log("RecordingStopped");

			// Stopping the tick coroutine covers a manual stop before the time limit; progress is
			// then reset to 0.
			if (_recordingCoroutine != null)
				StopCoroutine(_recordingCoroutine);
			_recordingCoroutine = null;

			RecordingProgress = 0;
			IsRecording = false;

			var path = Application.temporaryCachePath;
			var directory = new DirectoryInfo(path);
			// Picks the newest .mp4 by creation time anywhere under the temporary cache path; if
			// none exists, RecordingComplete is not queued.
			var files = directory.GetFiles("*.mp4", SearchOption.AllDirectories);
			var lastFile =
				files
					.OrderByDescending(f => f.CreationTime)
					.FirstOrDefault();

			if (lastFile == null)
				return;
			
			Debug.Log(lastFile.FullName);
			EventDispatcher.QueueEvent<ApplicationEvent>(this, ApplicationEvent.RecordingComplete, lastFile.FullName);
		}

		void OnRecordingStarted()
		{
			Debug.Log("RecordingStarted");

			IsRecording = true;
			if (_recordingCoroutine != null)
				StopCoroutine(_recordingCoroutine);
			_recordingCoroutine = StartCoroutine(TickRecording());

			EventDispatcher.QueueEvent<ApplicationEvent>(this, ApplicationEvent.RecordingBegin);

			if (string.IsNullOrEmpty(_defaultThumbnail)) {
				// A 240 by 320 RGBA32 texture without mipmaps, clamped so edges do not wrap.
				_recordingThumb = new Texture2D(240, 320, TextureFormat.RGBA32, false);
				_recordingThumb.wrapMode = TextureWrapMode.Clamp;
				Everyplay.SetThumbnailTargetTexture(_recordingThumb);
			}
		}

		void OnThumbnailTextureReady(Texture2D texture, bool portrait)
		{
			Debug.Log("Thumbnail ready");
			EventDispatcher.QueueEvent<ApplicationEvent>(this, ApplicationEvent.RecordingThumbnailReady, texture);
		}

		/// <summary>
		/// Example: with a length of 10 s, after 2.5 s time is 7.5 and progress is 1 - 7.5/10 =
		/// 0.25; when time reaches 0 or less, progress is set to 1.
		/// </summary>
		IEnumerator TickRecording()
		{
			var time = _recordingLength;
			while (time > 0) {
				RecordingProgress = 1f - time / _recordingLength;
				yield return null;
				time -= Time.deltaTime;
			}

			RecordingProgress = 1f;
			// The handle is cleared before StopRecording, so OnRecordingStopped finds no coroutine
			// to stop.
			_recordingCoroutine = null;
			Everyplay.StopRecording();
		}

		void OnReadyForRecording(bool enabled)
		{
			Debug.Log("ReadyForRecording");
		}

		IEnumerator DownloadAlbumThumb(RecoAlbum album)
		{
			using (var www = new Ixvalin.Networking.Policy.WWW(album.Icon, false)) {
				yield return www;

				// On failure the error is only logged and the previous ThumbTexture is kept.
				if (string.IsNullOrEmpty(www.error)) {
					// The old downloaded texture is destroyed before it is replaced.
					if (ThumbTexture)
						GameObject.Destroy(ThumbTexture);
					ThumbTexture = www.texture;
				}
				else {
					Debug.LogError(www.error);
				}
			}

			// Cleared so the CurrentAlbum setter does not stop or dispose a coroutine that has
			// already finished.
			_downloadCoroutine = null;
		}

		#endregion
	}
}

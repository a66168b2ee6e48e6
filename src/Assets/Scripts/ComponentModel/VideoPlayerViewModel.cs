/*
 * Adapts a MediaPlayerCtrl on the same object to the media player view model. Playback calls are
 * forwarded to it, and Update turns its seek position into a fraction of the duration as Progress
 * while playing. A double tap asks for fullscreen playback by sending a command that makes other
 * players pause.
 */
using System;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;

namespace Ixvalin.ComponentModel {
	[RequireComponent(typeof(MediaPlayerCtrl))]
	public sealed class VideoPlayerViewModel : MediaPlayerViewModel, ICommander<ApplicationCommand> {
		[SerializeField] private bool _supportFullscreen = true;

		public Texture Texture {
			get { return GetComponent<MediaPlayerCtrl>().GetVideoTexture(); }
		}

		public override bool AutoPlay {
			get { return GetComponent<MediaPlayerCtrl>().m_bAutoPlay; }
		}

		public override bool Loop {
			get { return GetComponent<MediaPlayerCtrl>().m_bLoop; }
		}

		protected override bool SupportDoubleTap {
			get { return _supportFullscreen; }
		}

		protected override void OnPlay() {
			GetComponent<MediaPlayerCtrl>().Play();
		}

		protected override void OnPause() {
			GetComponent<MediaPlayerCtrl>().Pause();
		}

		protected override void OnStop() {
			GetComponent<MediaPlayerCtrl>().Stop();
		}

		protected override void OnDoubleTapped(object sender, System.EventArgs e) {
			EventDispatcher.SendCommand(this, ApplicationCommand.PlayInFullScreen, this);
		}

		public void Unload() {
			GetComponent<MediaPlayerCtrl>().UnLoad();
		}

		private void Update() {
			if (IsPlaying) {
				var player = GetComponent<MediaPlayerCtrl>();
				// 1f forces float division; at a seek position of 30000 out of 120000, Progress is
				// 0.25.
				Progress = 1f * player.GetSeekPosition() / player.GetDuration();
			}
		}

		public void Load(string url, bool autoplay, bool loop) {
			var player = GetComponent<MediaPlayerCtrl>();
			player.m_strFileName = url;
			player.m_bAutoPlay = autoplay;
			player.m_bLoop = loop;
			// All settings are written before Load so the player picks them up; the video renders
			// onto this object instead of fullscreen.
			player.m_bFullScreen = false;
			player.m_TargetMaterial = new GameObject[1] { gameObject };
			player.Load(url);
		}

		[EventCallback(ApplicationCommand.PlayInFullScreen)]
		private void OnPlayInFullScreen(MediaPlayerViewModel player) {
			// Each player receiving the command, except the sender passed as the argument, pauses
			// if it is playing, so only the fullscreen one keeps going.
			if (player != this && IsPlaying) Pause();
		}
	}
}

/*
 * Shows a captured screenshot or recording between header and footer bars, and forwards save,
 * share and discard actions as application commands. A non-null Texture shows the still image, a
 * non-empty VideoPath loads and plays the video, and clearing either one hides the view. Hiding
 * also stops and unloads the player if it is playing, and deactivates both the image and the
 * player.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.EventSystem;
using IxbeNix.Tween;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(CaptureViewModel))]
	public sealed class Capture : UIView<CaptureViewModel>
	{
		[SerializeField]
		RectTransform _header;

		[SerializeField]
		RectTransform _footer;

		[SerializeField]
		RawImage _preview;

		[SerializeField]
		VideoPlayerViewModel _player;

		protected override void OnShow (float duration, EasingCurve.EaseType easeType)
		{
            base.OnShow (duration, easeType);

			// The bars slide in over half of the view's duration, for example 0.25 s when the view
			// shows over 0.5 s.
			FlexiTween.TweenAlignmentTo (_header, FlexiTween.VerticalAlignment.TopOnTop).SetDuration (duration / 2f).SetEase (easeType).StartWith (this);
			FlexiTween.TweenAlignmentTo (_footer, FlexiTween.VerticalAlignment.BottomOnBottom).SetDuration (duration / 2f).SetEase (easeType).StartWith (this);
		}

		protected override void OnHide (float duration, EasingCurve.EaseType easeType)
		{
            base.OnHide (duration, easeType);

			// The header moves to sit above the top edge and the footer below the bottom edge, the
			// reverse of OnShow.
			FlexiTween.TweenAlignmentTo (_header, FlexiTween.VerticalAlignment.BottomOnTop).SetDuration (duration / 2f).SetEase (easeType).StartWith (this);
			FlexiTween.TweenAlignmentTo (_footer, FlexiTween.VerticalAlignment.TopOnBottom).SetDuration (duration / 2f).SetEase (easeType).StartWith (this);

			if (_player.IsPlaying) {
				_player.Stop ();
				_player.Unload ();
			}

			_player.gameObject.SetActive (false);
			_preview.gameObject.SetActive (false);
		}

		[PropertyChangedCallback("Texture")]
		void OnTextureChanged ()
		{
			if (!Context.Texture) {
				Hide ();
			} else {
				_preview.texture = Context.Texture;
                // Only one of the still image and the video player is active at a time.
                _player.gameObject.SetActive (false);
                _preview.gameObject.SetActive (true);
                Show ();
            }
		}

		[PropertyChangedCallback("VideoPath")]
		System.Collections.IEnumerator OnVideoPathChanged ()
		{
			if (string.IsNullOrEmpty (Context.VideoPath)) {
				Hide ();
			} else {
				_player.Load ("file://" + Context.VideoPath, true, true);
                _preview.gameObject.SetActive (false);
                _player.gameObject.SetActive (true);
				// Play and Show come 0.35 seconds after Load; until then the view keeps its
				// previous visibility.
				yield return new WaitForSeconds (0.35f);
				_player.Play ();
                Show();
			}
		}

		public void SaveScreenshotOrRecording ()
		{
			// These button handlers only send a command and change no state in this view.
			this.SendCommand (ApplicationCommand.SaveScreenshotOrRecording);
		}

		public void ShareToWeibo ()
		{
			this.SendCommand (ApplicationCommand.ShareToWeibo);
		}

		public void ShareToWeChatTimeline ()
		{
			this.SendCommand (ApplicationCommand.ShareToWeChatTimeline);
		}

		public void ShareToWeChatSession ()
		{
			this.SendCommand (ApplicationCommand.ShareToWeChatSession);
		}

		public void Discard ()
		{
			this.SendCommand (ApplicationCommand.DiscardScreenshotOrRecording);
		}
	}
}

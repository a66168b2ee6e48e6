/*
 * A full-screen video view that shows VideoTexture turned a quarter turn, along with a progress
 * slider and play and pause buttons. Visibility follows IsVisible, the buttons reflect IsPlaying
 * when shown, and close and toggle actions are sent as commands.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(FullScreenPlayerViewModel))]
	public sealed class FullScreenPlayer : UIView<FullScreenPlayerViewModel>
	{
		[SerializeField]
		RawImage _videoTexture;

		[SerializeField]
		Slider _slider;

		[SerializeField]
		CanvasGroup _controls;

		[SerializeField]
		Button _play;

		[SerializeField]
		Button _pause;

		protected override void Start ()
		{
			base.Start ();
			_videoTexture.rectTransform.localRotation = Quaternion.Euler (0f, 0f, -90f);
			var rect = _videoTexture.rectTransform.rect;
			// The factor swaps the rect's sides: 1080 by 1920 with stretched anchors and a zero
			// size delta gives (840, -840), a 1920 by 1080 rect that fills the screen after the
			// -90 degree turn.
			var factor = rect.height - rect.width;
			_videoTexture.rectTransform.sizeDelta = new Vector2 (factor, -factor);
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				// A uvRect height of -1 flips the image vertically on iOS.
				_videoTexture.uvRect = new Rect (0f, 1f, 1f, -1f);
			}
		}

		[PropertyChangedCallback("VideoTexture")]
		void OnVideoTextureChanged ()
		{
			_videoTexture.texture = Context.VideoTexture;
		}

		[PropertyChangedCallback("Progress")]
		void OnProgressChanged()
		{
			_slider.value = Context.Progress;
		}

		[PropertyChangedCallback("IsVisible")]
		void OnPlayStateChanged ()
		{
			if (!Context.IsVisible) {
				Hide();
			}
			else {
				_play.gameObject.SetActive (!Context.IsPlaying);
				_pause.gameObject.SetActive (Context.IsPlaying);
				Show ();
			}
		}

		public void Close ()
		{
			this.SendCommand (ApplicationCommand.QuitFullScreenPlayer);
		}

		public void TogglePlay ()
		{
			// The buttons flip to the state expected after the toggle, before the command's result
			// is known.
			_play.gameObject.SetActive (Context.IsPlaying);
			_pause.gameObject.SetActive (!Context.IsPlaying);
			this.SendCommand (ApplicationCommand.ToggleFullScreenPlayer);
		}

		public void ToggleControls ()
		{
			if (_controls.alpha > 0f) {
				_controls.alpha = 0f;
				_controls.blocksRaycasts = false;
			}
			else {
				_controls.alpha = 1f;
				_controls.blocksRaycasts = true;
			}
		}
	}
}

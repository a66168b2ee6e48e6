/*
 * A home screen that shows while tracking is idle and hides once tracking starts, with a scaling
 * effect and an optional slide show. On entering idle, or on leaving for Tracking, the configured
 * duration and ease replace the ones passed in. Showing scales the effect up and then resumes the
 * camera. Hiding into a non-idle state scales the effect to zero, while hiding during idle pauses
 * the camera after the transition. A tap or the StartTrack button sends StartTracking, and an
 * in-boundary rightward swipe hides the linked Content panel.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using IxbeNix.Tween;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(HomeViewModel))]
	public sealed class Home : UISwipeView<HomeViewModel>
	{
		[SerializeField]
		CanvasGroup _header;

		[SerializeField]
		RectTransform _effect;

		[SerializeField]
		SlideShow _slideShow;

		[SerializeField]
		Content _content;

		[Configurable("interface.homeview.transition.in.duration")]
		float _fadeinDuration;

		[Configurable("interface.homeview.transition.in.ease")]
		EasingCurve.EaseType _fadeinEase;

		[Configurable("interface.homeview.transition.out.duration")]
		float _fadeoutDuration;

		[Configurable("interface.homeview.transition.out.ease")]
		EasingCurve.EaseType _fadeoutEase;

		[Configurable("interface.homeview.slideshow.enabled")]
		bool _enableSlide;

		[Configurable("interface.homeview.discovery.url")]
		string _url;

		protected override void Start()
		{
			base.Start();

			// The slide show object is active only when enabled in configuration.
			_slideShow.gameObject.SetActive (_enableSlide);

			TapGesture tap = GestureArea.gameObject.AddComponent<TapGesture> ();
			tap.Tapped += OnTapped;
		}

		protected override void OnSwipe (bool inBoundary, bool right)
		{
			if (inBoundary && right)
			{
				_content.Hide ();
			}
		}

		protected override void OnShow (float duration, EasingCurve.EaseType easeType)
		{
			if (Context.VuforiaState == VuforiaState.Idle) {
				duration = _fadeinDuration;
				easeType = _fadeinEase;
				_header.alpha = 1f;
			}

			base.OnShow (duration, easeType);

			if (Context.VuforiaState == VuforiaState.Idle) {
				// The effect grows to 10 by 10, and ResumeCamera is sent only when that tween
				// ends.
				FlexiTween.TweenScaleTo (_effect, new Vector3 (10f, 10f, 1f)).SetDuration (duration).SetEase (easeType).AddEnd (delegate(FlexiTween.Tweenable obj) 
				{
					this.SendCommand (ApplicationCommand.ResumeCamera);
				}).StartWith (this);
			}

			if (_enableSlide) {
				// This runs once, on one frame tick, 0.1 s after the show begins.
				FlexiTween.Run (delegate(float obj) { _slideShow.Show (); }).SetFrameTick (1).SetCallCounter (1).SetDelay (0.1f).StartWith (this);
			}
		}

		protected override void OnHide (float duration, EasingCurve.EaseType easeType)
		{
			if (Context.VuforiaState == VuforiaState.Tracking) {
				duration = _fadeoutDuration;
				easeType = _fadeoutEase;
				_header.alpha = 0f;
			}

			base.OnHide (duration, easeType);

			if (Context.VuforiaState != VuforiaState.Idle) {
				FlexiTween.TweenScaleTo (_effect, Vector3.zero).SetDuration (duration).SetEase (easeType).StartWith (this);
			} else {
				// When hiding during idle, PauseCamera is sent once after the transition duration,
				// and the effect is not scaled.
				FlexiTween.Run (delegate(float obj) { this.SendCommand (ApplicationCommand.PauseCamera); }).SetFrameTick (1).SetCallCounter (1).SetDelay (duration).StartWith (this);
			}

			if (_enableSlide) {
				_slideShow.Hide ();
			}
		}

		void OnTapped(object sender, System.EventArgs eventArgs)
		{
			StartTrack ();
		}

		[PropertyChangedCallback("ApplicationState")]
		void OnApplicationStateChanged ()
		{
			switch (Context.ApplicationState) {
			case ApplicationState.None:
			case ApplicationState.Loading:
				Hide ();
				break;
			}
		}

		[PropertyChangedCallback("VuforiaState")]
		void OnVuforiaStateChanged ()
		{
			switch (Context.VuforiaState) {
			case VuforiaState.None:
			case VuforiaState.Idle:
				if (!Context.IsPreview) {
					Show ();
				} else {
					// In preview the effect jumps to full size and the view is not shown.
					_effect.localScale = new Vector3(10f, 10f, 1f);
				}
				break;
			case VuforiaState.Initialized:
			case VuforiaState.Started:
			case VuforiaState.Tracking:
			case VuforiaState.Tracked:
			case VuforiaState.Lost:
				Hide ();
				break;
			}
		}

		[PropertyChangedCallback("IsPreview")]
		System.Collections.IEnumerator OnPreviewStateChanged ()
		{
			if (Context.IsPreview) {
				// The effect collapses at once, and ResumeCamera follows one frame later.
				_effect.localScale = Vector3.zero;
				yield return null;
				this.SendCommand (ApplicationCommand.ResumeCamera);
			}
		}

		public void StartTrack ()
		{
			this.SendCommand (ApplicationCommand.StartTracking);
		}

		public void OpenDiscovery ()
		{
			// The discovery URL from configuration is passed with OpenUrl.
			this.SendCommand (ApplicationCommand.OpenUrl, _url);
		}
	}
}

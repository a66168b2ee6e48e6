/*
 * Full-screen background that shows the view model's video texture and fades with the Vuforia and
 * application state. While shown, it can blur the main camera through a BlurOptimized component,
 * which it adds once and then re-enables and tweens on later shows. The state callbacks drive show
 * and hide: Idle shows it, while the other listed Vuforia states and the None and Loading
 * application states hide it. The configured timings replace the passed ones when the state is
 * Idle on show or Tracking on hide.
 */
using Ixvalin.Graphical.Effects;
using IxbeNix.Tween;
using static IxbeNix.Tween.EasingCurve;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;
using UnityEngine.UI;
using Ixvalin.ComponentModel.Configuration;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent( typeof( BackgroundViewModel ) )]
	public sealed class Background : UIView<BackgroundViewModel>
	{
		[SerializeField]
		private RawImage _background;

		[SerializeField]
		private Shader _blurShader;

		/// <summary>
		/// Created lazily on the main camera at the first blurred show and reused afterwards.
		/// </summary>
		private BlurOptimized _blurOptimized;

		/// <summary>
		/// Blur strength the show tween scales toward; it is configurable and defaults to 3.
		/// </summary>
		[Range( 1f, 5f )]
		[Configurable( "interface.background.blur.blursize" )]
		private float _blurSize = 3f;

		[Configurable( "interface.background.blur.enabled" )]
		private bool _enableBlur = true;

		[Configurable( "interface.homeview.transition.in.duration" )]
		private float _fadeinDuration = 0.5f;

		[Configurable( "interface.homeview.transition.in.ease" )]
		private EaseType _fadeinEase = EaseType.EaseInQuint;

		[Configurable( "interface.homeview.transition.out.duration" )]
		private float _fadeoutDuration = 0.5f;

		[Configurable( "interface.homeview.transition.out.ease" )]
		private EaseType _fadeoutEase = EaseType.EaseInQuint;

		#region Vuforia

		protected override void OnShow( float duration, EaseType easeType )
		{
			if( Context.VuforiaState == VuforiaState.Idle )
			{
				duration = _fadeinDuration;
				easeType = _fadeinEase;
			}

			base.OnShow( duration, easeType );

			if( !_enableBlur )
				return;
			
			// Unity's null check also treats a destroyed component as missing, so a new one is
			// added then. The first blurred show sets full blur at once, without a tween.
			if( !_blurOptimized )
			{
				_blurOptimized = Camera.main.gameObject.AddComponent<BlurOptimized>();
				_blurOptimized.blurShader = _blurShader;
				_blurOptimized.blurSize = _blurSize;
			}
			else
			{
				_blurOptimized.enabled = true;

				// Scales the eased value by _blurSize; for example, an eased value of 0.5 with the
				// default of 3 gives a blur size of 1.5.
				FlexiTween.TweenEase( value => _blurOptimized.blurSize = value * _blurSize )
					.SetDuration( duration )
					.SetEase( easeType )
					.StartWith( this );
			}
		}

		protected override void OnHide( float duration, EaseType easeType )
		{
			if( Context.VuforiaState == VuforiaState.Tracking )
			{
				duration = _fadeoutDuration;
				easeType = _fadeoutEase;
			}

			base.OnHide( duration, easeType );

			if( !_enableBlur )
				return;

			// Tweens only when a blur exists and is active, so hiding before any blurred show does
			// nothing here.
			if( _blurOptimized && _blurOptimized.enabled )
			{
				FlexiTween.TweenEase( value => _blurOptimized.blurSize = value * _blurSize )
					.SetDuration( duration )
					.SetEase( easeType )
					.SetInversed( true )
					.AddEnd( tweenable => _blurOptimized.enabled = false )
					.StartWith( this );
			}
		}

		#endregion

		#region MVVM

		[PropertyChangedCallback( "VideoTexture" )]
		private void SetBackGround()
		{
			_background.texture = Context.VideoTexture;
		}

		[PropertyChangedCallback( "ApplicationState" )]
		private void OnApplicationStateChanged()
		{
			// Other application states leave the background as it is.
			switch( Context.ApplicationState )
			{
			case ApplicationState.None:
			case ApplicationState.Loading:
				Hide();
				break;
			}
		}

		[PropertyChangedCallback( "VuforiaState" )]
		private void OnVuforiaStateChanged()
		{
			// Vuforia states not listed here cause no change.
			switch( Context.VuforiaState )
			{
			case VuforiaState.None:
			case VuforiaState.Initialized:
			case VuforiaState.Started:
			case VuforiaState.Tracking:
			case VuforiaState.Tracked:
			case VuforiaState.Lost:
				Hide();
				break;
			case VuforiaState.Idle:
				Show();
				break;
			}
		}

		#endregion
	}
}

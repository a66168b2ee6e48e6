/*
 * Audio player view on a RawImage that copies each changed view-model property onto the UI. The
 * play state drives a toggle tween, and the background texture, background colour, foreground
 * text, foreground colour and font size are set directly.
 */
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using Ixvalin.Graphical;
using UnityEngine;
using UnityEngine.UI;
using IxbeNix.Tween.Components;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent( typeof( AudioPlayerViewModel ), typeof( RawImage ) )]
	public sealed class AudioPlayer : View<AudioPlayerViewModel>
	{
		[SerializeField]
		private TweenComponent _toggle;

		[SerializeField]
		private Text _foreground;

		[PropertyChangedCallback( "IsPlaying" )]
		private void OnPlayStateChanged()
		{
			_toggle.Toggle( !Context.IsPlaying );
		}

		[PropertyChangedCallback( "Background" )]
		private void OnBackgroundChanged()
		{
			// GetComponent runs on each change, and the RequireComponent attribute ensures the
			// RawImage exists.
			GetComponent<RawImage>().texture = Context.Background;
		}

		[PropertyChangedCallback( "Foreground" )]
		private void OnForegroundChanged()
		{
			_foreground.text = Context.Foreground;
		}

		[PropertyChangedCallback( "BackgroundColor" )]
		private void OnBackgroundColorChanged()
		{
			GetComponent<RawImage>().color = Context.BackgroundColor;
		}

		[PropertyChangedCallback( "ForegroundColor" )]
		private void OnForegroundColorChanged()
		{
			_foreground.color = Context.ForegroundColor;
		}

		[PropertyChangedCallback( "FontSize" )]
		private void OnFontSizeChanged()
		{
			_foreground.resizeTextForBestFit = false;
			// Best fit is switched off first, since Unity's Text ignores fontSize while best fit
			// is on.
			_foreground.fontSize = Context.FontSize;
		}
	}
}

/*
 * Swipe-in panel that shows the configured about text, with its inline tags turned into whitespace
 * characters once at start. Show and hide slide the panel horizontally, using the duration and
 * easing passed to the base transition. A right swipe or Back hides the panel and shows the
 * options panel.
 */
using IxbeNix.Tween;
using static IxbeNix.Tween.EasingCurve;
using Ixvalin.ComponentModel.Configuration;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

namespace Ixvalin.ComponentModel.View
{
	public class About : UISwipeView
	{
		[Configurable( "interface.about" )]
		private string _info;

		[SerializeField]
		private Text _text;

		[SerializeField]
		private Options _options;

		protected override UIView.AlphaType AlphaTransition { get { return UIView.AlphaType.DirectBeforeShowDirectAfterHide; } }

		protected override void OnShow( float duration, EaseType easeType )
		{
			base.OnShow( duration, easeType );

			FlexiTween.TweenAlignmentTo( RectTransform, FlexiTween.HorizontalAlignment.LeftOnLeft )
				.SetDuration( duration )
				.SetEase( easeType )
				.StartWith( this );
		}

		protected override void OnHide( float duration, EaseType easeType )
		{
			base.OnHide( duration, easeType );

			FlexiTween.TweenAlignmentTo( RectTransform, FlexiTween.HorizontalAlignment.LeftOnRight )
				.SetDuration( duration )
				.SetEase( easeType )
				.StartWith( this );
		}

		public void Back()
		{
			Hide();
			_options.Show();
		}

		protected override void Start()
		{
			base.Start();

			// Only single-letter self-closing tags match; for example "a<s/>b<n/>c" becomes a, a
			// non-breaking space, b, a newline, c.
			_text.text = Regex.Replace( _info, "<[a-z]/>", val =>
				{
					switch( val.Value )
					{
					case "<s/>":
						// A non-breaking space keeps the words on either side on one line.
						return new string( '\u00a0', 1 );
					case "<n/>":
						return Environment.NewLine;
					// Other letters, such as <b/>, are left in the text unchanged.
					default:
						return val.Value;
					}
				} );
		}

		protected override void OnSwipe( bool inBoundary, bool right )
		{
			if( right )
				Back();
		}
	}
}

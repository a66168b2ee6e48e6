/*
 * An overlay whose visibility follows IsVisible and whose title text follows Content. A tween
 * component runs while the overlay is shown and is stopped when it is hidden.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent(typeof(MaskViewModel))]
	public sealed class Mask : UIView<MaskViewModel>
	{
		[SerializeField]
		IxbeNix.Tween.Components.TweenComponent _tween;

		[SerializeField]
		Text _title;

		protected override void OnShow (float duration, IxbeNix.Tween.EasingCurve.EaseType easeType)
		{
			base.OnShow (duration, easeType);

			_tween.Tween ();
		}

		protected override void OnHide (float duration, IxbeNix.Tween.EasingCurve.EaseType easeType)
		{
			base.OnHide (duration, easeType);

			// The tween is stopped on hide so it does not keep running while the overlay is
			// hidden.
			_tween.Stop ();
		}

		[PropertyChangedCallback("IsVisible")]
		void OnVisibleChanged ()
		{
			if (Context.IsVisible) {
				Show ();
			} else {
				Hide ();
			}
		}

		[PropertyChangedCallback("Content")]
		void OnContentChanged ()
		{
			_title.text = Context.Content;
		}
	}
}

/*
 * A side panel that slides in from the left together with its header on show. On hide it slides
 * back out to the left, ending with its right edge on the left edge. Alpha is set directly before
 * showing and after hiding, so only position animates during the transitions.
 */
using Ixvalin.ComponentModel.Observable;
using Ixvalin.Storage.Provider;
using IxbeNix.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	public class Options : UIView 
	{
		[SerializeField]
		RectTransform _header;

		protected override AlphaType AlphaTransition 
		{
			get { return AlphaType.DirectBeforeShowDirectAfterHide; }
		}
			
		protected override void OnShow (float duration, EasingCurve.EaseType easeType)
		{
			base.OnShow (duration, easeType);

			FlexiTween.TweenAlignmentTo (RectTransform, FlexiTween.HorizontalAlignment.LeftOnLeft).SetDuration (duration).SetEase (easeType).StartWith (this);
			// The header tweens its own alignment with the same duration and ease as the panel.
			FlexiTween.TweenAlignmentTo (_header, FlexiTween.HorizontalAlignment.LeftOnLeft).SetDuration (duration).SetEase (easeType).StartWith (this);
		}

		protected override void OnHide (float duration, EasingCurve.EaseType easeType)
		{
			base.OnHide (duration, easeType);

			FlexiTween.TweenAlignmentTo (RectTransform, FlexiTween.HorizontalAlignment.RightOnLeft).SetDuration (duration).SetEase (easeType).StartWith (this);
			FlexiTween.TweenAlignmentTo (_header, FlexiTween.HorizontalAlignment.RightOnLeft).SetDuration (duration).SetEase (easeType).StartWith (this);
		}
	}
}

/*
 * Tweens a transform's position using the from, to and add settings inherited from TweenTransform,
 * in the space chosen by _space.
 */
using System;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
	[AddComponentMenu("FlexiTween/Tween Position")]
	public sealed class TweenPosition : TweenTransform
	{
		#region Inspector
		[SerializeField]
		Space _space;
		#endregion

		#region Overrides
		protected override FlexiTween.Tweenable Build()
		{
			FlexiTween.SpaceTweener tweener;
			// Precedence runs as follows: both endpoints, then only from, then only to. Add is
			// used only when neither endpoint is enabled, and when nothing is enabled,
			// ArgumentException is thrown.
			if (enableFrom && enableTo) tweener = FlexiTween.TweenPosition(target, from, to);
			else if (enableFrom) tweener = FlexiTween.TweenPositionFrom(target, from);
			else if (enableTo) tweener = FlexiTween.TweenPositionTo(target, to);
			else if (enableAdd) tweener = FlexiTween.TweenPositionAdd(target, add);
			else throw new ArgumentException();

			return tweener
				.SetDuration(duration)
				.SetDelay(delay)
				.SetCurve(curve)
				.SetEase(ease)
				.SetIgnoreTimeScale(ignoreTimeScale)
				.SetInversed(inversed)
				.SetLoop(loop)
				.SetSpace(_space);
		}
		#endregion
	}
}

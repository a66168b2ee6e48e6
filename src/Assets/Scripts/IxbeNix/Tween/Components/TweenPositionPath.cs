/*
 * Tweens a transform along the inherited path points in the chosen space, without curve or ease.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
	[AddComponentMenu("FlexiTween/Tween Position Path")]
	public sealed class TweenPositionPath : TweenTransformPath
	{
		#region Inspector
		[SerializeField]
		Space _space;
		#endregion

		#region Overrides
		protected override FlexiTween.Tweenable Build()
		{
			return FlexiTween.TweenPositionPath(target, path, _space)
				.SetDuration(duration)
				.SetDelay(delay)
				.SetIgnoreTimeScale(ignoreTimeScale)
				.SetInversed(inversed)
				.SetLoop(loop);
		}

		protected override void Reset()
		{
			base.Reset();
			// Seeds the path with the current local position as its only point.
			path = new[] {transform.localPosition};
		}
		#endregion
	}
}

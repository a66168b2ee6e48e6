/*
 * Builds a scale tween through the path's waypoints, and Reset seeds the path from the current
 * local scale.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Scale Path")]
    public sealed class TweenScalePath : TweenTransformPath
    {
        protected override FlexiTween.Tweenable Build()
        {
            return FlexiTween.TweenScalePath(target, path).SetDuration(duration).SetDelay(delay).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop);
        }

        protected override void Reset()
        {
            base.Reset();
            // A single seeded point leaves IsValid false until a second waypoint is added.
            path = new Vector3[] { transform.localScale };
        }
    }
}

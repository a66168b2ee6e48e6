/*
 * Builds a rotation tween along a list of Euler-angle waypoints, converting each one to a
 * quaternion before passing the array and space to the path tweener.
 */
using System.Linq;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Rotation Path")]
    public sealed class TweenRotationPath : TweenTransformPath
    {
        [SerializeField]
        private Space _space;

        protected override FlexiTween.Tweenable Build()
        {
            return FlexiTween.TweenRotationPath(target, path.Select(v => Quaternion.Euler(v)).ToArray(), _space).SetDuration(duration).SetDelay(delay).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop);
        }

        protected override void Reset()
        {
            base.Reset();
            // Only one point is seeded here, and TweenTransformPath.IsValid needs more than one,
            // so at least one more waypoint must be added.
            path = new Vector3[] { transform.localRotation.eulerAngles };
        }
    }
}

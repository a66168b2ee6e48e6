/*
 * Builds a rotation tween for a Transform from the settings inherited from TweenTransform, turning
 * each Euler-angle vector into a quaternion first. Build picks one mode from the enable flags,
 * then applies the shared timing, easing and loop settings and the coordinate space.
 */
using System;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Rotation")]
    public sealed class TweenRotation : TweenTransform
    {
        [SerializeField]
        private Space _space;

        protected override FlexiTween.Tweenable Build()
        {
            FlexiTween.SpaceTweener tweenable;
            // The flags are checked in priority order, so add is used only when neither from nor
            // to is enabled. With the default enableTo true and enableAdd also ticked, the to
            // branch wins and add is ignored.
            if (enableFrom && enableTo)
            {
                tweenable = FlexiTween.TweenRotation(target, Quaternion.Euler(from), Quaternion.Euler(to));
            }
            else if (enableFrom)
            {
                tweenable = FlexiTween.TweenRotationFrom(target, Quaternion.Euler(from));
            }
            else if (enableTo)
            {
                tweenable = FlexiTween.TweenRotationTo(target, Quaternion.Euler(to));
            }
            else if (enableAdd)
            {
                tweenable = FlexiTween.TweenRotationAdd(target, Quaternion.Euler(add));
            }
            else
            {
                throw new ArgumentException();
            }
            return tweenable.SetDelay(delay).SetDuration(duration).SetCurve(curve).SetEase(ease).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop).SetSpace(_space);
        }
    }
}

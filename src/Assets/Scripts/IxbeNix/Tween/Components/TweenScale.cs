/*
 * Builds a scale tween for a Transform in from-to, from, to or add mode, chosen by the inherited
 * enable flags, then applies the shared timing and easing settings.
 */
using System;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Scale")]
    public sealed class TweenScale : TweenTransform
    {
        protected override FlexiTween.Tweenable Build()
        {
            FlexiTween.EaseTweener tweenable;
            // Both from and to together beat either one alone, and add is used only if neither is
            // set. With no flag set, Build throws ArgumentException.
            if (enableFrom && enableTo)
            {
                tweenable = FlexiTween.TweenScale(target, from, to);
            }
            else if (enableFrom)
            {
                tweenable = FlexiTween.TweenScaleFrom(target, from);
            }
            else if (enableTo)
            {
                tweenable = FlexiTween.TweenScaleTo(target, to);
            }
            else if (enableAdd)
            {
                tweenable = FlexiTween.TweenScaleAdd(target, add);
            }
            else
            {
                throw new ArgumentException();
            }
            return tweenable.SetDelay(delay).SetDuration(duration).SetCurve(curve).SetEase(ease).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop);
        }
    }
}

/*
 * Tweens the size of a RectTransform. With _anchored set, it uses the anchored-size variants of
 * the same from-to, from and to calls. There is no add mode, and Build throws if neither flag is
 * enabled.
 */
using System;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Size")]
    public sealed class TweenSize : TweenEaseComponent
    {
        [SerializeField]
        private RectTransform _target;
        [SerializeField]
        private Vector2 _from;
        [SerializeField]
        private Vector2 _to;
        [SerializeField]
        private bool _enableFrom;
        [SerializeField]
        private bool _enableTo;
        /// <summary>
        /// Selects the TweenAnchoredSize family instead of TweenSize in every branch of Build.
        /// </summary>
        [SerializeField]
        private bool _anchored;

        public override UnityEngine.Object Target { get { return _target; } }

        protected override bool IsValid { get { return _target; } }

        protected override void Reset()
        {
            // On a GameObject without a RectTransform this leaves _target null, so IsValid is
            // false.
            _target = GetComponent<RectTransform>();
        }

        protected override FlexiTween.Tweenable Build()
        {
            FlexiTween.EaseTweener tweenable;
            // Both flags together beat either one alone. Both default to false, so at least one
            // must be set or the else branch throws.
            if (_enableFrom && _enableTo)
            {
                tweenable = _anchored ? FlexiTween.TweenAnchoredSize(_target, _from, _to) : FlexiTween.TweenSize(_target, _from, _to);
            }
            else if (_enableFrom)
            {
                tweenable = _anchored ? FlexiTween.TweenAnchoredSizeFrom(_target, _from) : FlexiTween.TweenSizeFrom(_target, _from);
            }
            else if (_enableTo)
            {
                tweenable = _anchored ? FlexiTween.TweenAnchoredSizeTo(_target, _to) : FlexiTween.TweenSizeTo(_target, _to);
            }
            else
            {
                throw new ArgumentException();
            }
            return tweenable.SetDuration(duration).SetDelay(delay).SetCurve(curve).SetEase(ease).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop);
        }
    }
}

/*
 * Animates an Image's fill amount between serialized values. The two enable flags choose among
 * FlexiTween's full-range, From and To fill factories, and the result then gets the shared timing,
 * easing, direction and loop settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Fill")]
    public sealed class TweenFill : TweenEaseComponent
    {
        [SerializeField]
        private Image _target;
        [SerializeField]
        private float _from;
        [SerializeField]
        private float _to;
        [SerializeField]
        private bool _enableFrom;
        [SerializeField]
        private bool _enableTo;

        public override Object Target => _target;

        /// <summary>
        /// Fill amount only affects images of the Filled type, so any other type makes Tween throw.
        /// </summary>
        protected override bool IsValid => _target && _target.type == Image.Type.Filled;

        protected override void Reset()
        {
            // Only the reference is picked up; the endpoints are left as they were.
            _target = GetComponent<Image>();
        }

        protected override Tweenable Build()
        {
            EaseTweener tweener;

            // With both flags set, an explicit range is used; with one flag, the single-ended
            // variant is used; with none, an exception is thrown on the first Tweenable read.
            if (_enableFrom && _enableTo)
            {
                tweener = FlexiTween.TweenFill(_target, _from, _to);
            }
            else if (_enableFrom)
            {
                tweener = FlexiTween.TweenFillFrom(_target, _from);
            }
            else if (_enableTo)
            {
                tweener = FlexiTween.TweenFillTo(_target, _to);
            }
            else
            {
                throw new ArgumentException();
            }

            return tweener
                  .SetDuration(duration)
                  .SetDelay(delay)
                  .SetCurve(curve)
                  .SetEase(ease)
                  .SetIgnoreTimeScale(ignoreTimeScale)
                  .SetInversed(inversed)
                  .SetLoop(loop);
        }
    }
}

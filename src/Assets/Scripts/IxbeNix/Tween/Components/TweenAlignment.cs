/*
 * Tweens a RectTransform's alignment within a parent RectTransform, horizontally, vertically or
 * both. Build makes one tweener per enabled axis and gives each the shared timing settings from
 * the base component, plus the parent and that axis's offset. It combines the two when both exist
 * and throws when neither axis is enabled.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Alignment")]
    public sealed class TweenAlignment : TweenEaseComponent
    {
        [SerializeField]
        private RectTransform _target;

        /// <summary>
        /// Alignment is measured against this RectTransform, and IsValid requires it.
        /// </summary>
        [SerializeField]
        private RectTransform _parent;

        [SerializeField]
        private FlexiTween.HorizontalAlignment _xFrom;

        [SerializeField]
        private FlexiTween.HorizontalAlignment _xTo;

        [SerializeField]
        private FlexiTween.VerticalAlignment _yFrom;

        [SerializeField]
        private FlexiTween.VerticalAlignment _yTo;

        /// <summary>
        /// Only x is used by the horizontal tweener and only y by the vertical one.
        /// </summary>
        [SerializeField]
        private Vector2 _offset;

        [SerializeField]
        private bool _horizontal;

        [SerializeField]
        private bool _vertical;

        public override Object Target
        {
            get { return _target; }
        }

        protected override bool IsValid
        {
            get { return _target && _parent; }
        }

        protected override void Reset()
        {
            _target = GetComponent<RectTransform>();

            if (_target)
            {
                // The as-cast yields null when the parent is a plain Transform or absent, which
                // leaves the component invalid until a parent is assigned.
                _parent = _target.parent as RectTransform;
            }
        }

        protected override Tweenable Build()
        {
            Tweenable tweenable = null;

            FlexiTween.HorizontalTweener horizontalTweenable = null;
            if (_horizontal)
            {
                // The overload is chosen by enum type, so HorizontalAlignment arguments produce
                // the horizontal tweener.
                horizontalTweenable = FlexiTween.TweenAlignment(_target, _xFrom, _xTo);
            }

            FlexiTween.VerticalTweener verticalTweenable = null;
            if (_vertical)
            {
                verticalTweenable = FlexiTween.TweenAlignment(_target, _yFrom, _yTo);
            }

            if (horizontalTweenable != null)
            {
                // Both tweeners receive the same duration, delay, easing, inversion and loop
                // settings, so when combined they run on the same timing.
                horizontalTweenable
                    .SetDuration(duration)
                    .SetDelay(delay)
                    .SetCurve(curve)
                    .SetEase(ease)
                    .SetIgnoreTimeScale(ignoreTimeScale)
                    .SetInversed(inversed)
                    .SetLoop(loop)
                    .SetParent(_parent)
                    .SetOffset(_offset.x)
                    ;
            }

            if (verticalTweenable != null)
            {
                verticalTweenable
                    .SetDuration(duration)
                    .SetDelay(delay)
                    .SetCurve(curve)
                    .SetEase(ease)
                    .SetIgnoreTimeScale(ignoreTimeScale)
                    .SetInversed(inversed)
                    .SetLoop(loop)
                    .SetParent(_parent)
                    .SetOffset(_offset.y)
                    ;
            }

            if (horizontalTweenable != null)
            {
                tweenable = horizontalTweenable;
            }

            if (verticalTweenable != null)
            {
                if (tweenable == null)
                {
                    // With only the vertical axis enabled, its tweener becomes the result on its
                    // own.
                    tweenable = verticalTweenable;
                }
                else
                {
                    // With both axes enabled, the two are merged into one tweenable by Tweenable's
                    // * operator.
                    tweenable *= verticalTweenable;
                }
            }

            if (tweenable == null)
            {
                // Reached when both _horizontal and _vertical are false. Reset sets neither, so a
                // fresh component throws here until one is enabled.
                throw new System.ArgumentException("At least one direction should be set");
            }

            return tweenable;
        }
    }
}

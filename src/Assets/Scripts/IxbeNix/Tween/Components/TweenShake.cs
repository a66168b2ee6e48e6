/*
 * Shakes a Transform's position and rotation by the set amounts, and Reset points the target at
 * this object's own transform. It derives from TweenComponent, so no curve or ease is set.
 */
using System;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Shake")]
    public sealed class TweenShake : TweenComponent
    {
        [SerializeField]
        private Transform _target;
        [SerializeField]
        private float _positionAmount;
        [SerializeField]
        private float _rotationAmount;

        public override UnityEngine.Object Target { get { return _target; } }

        /// <summary>
        /// Only the target is checked, so amounts of zero still count as valid.
        /// </summary>
        protected override bool IsValid { get { return _target; } }

        protected override void Reset()
        {
            _target = transform;
        }

        protected override FlexiTween.Tweenable Build()
        {
            return FlexiTween.TweenShake(_target, _positionAmount, _rotationAmount).SetDuration(duration).SetDelay(delay).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop);
        }
    }
}

/*
 * Tweens an AudioSource's volume from a value, to a value or between the two. Both enable flags
 * start false, so one must be ticked or Build throws ArgumentException.
 */
using System;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Volume")]
    public sealed class TweenVolume : TweenEaseComponent
    {
        [SerializeField]
        private AudioSource _target;
        [SerializeField]
        private float _from;
        [SerializeField]
        private float _to;
        [SerializeField]
        private bool _enableFrom;
        [SerializeField]
        private bool _enableTo;

        public override UnityEngine.Object Target { get { return _target; } }

        /// <summary>
        /// Only the AudioSource is checked here. The flags are checked only in Build.
        /// </summary>
        protected override bool IsValid { get { return _target; } }

        protected override void Reset()
        {
            _target = GetComponent<AudioSource>();
        }

        protected override FlexiTween.Tweenable Build()
        {
            FlexiTween.EaseTweener tweenable;
            // Both flags select the two-value call. Otherwise whichever single flag is set selects
            // its one-value call.
            if (_enableFrom && _enableTo)
            {
                tweenable = FlexiTween.TweenVolume(_target, _from, _to);
            }
            else if (_enableFrom)
            {
                tweenable = FlexiTween.TweenVolumeFrom(_target, _from);
            }
            else if (_enableTo)
            {
                tweenable = FlexiTween.TweenVolumeTo(_target, _to);
            }
            else
            {
                throw new ArgumentException();
            }
            return tweenable.SetDuration(duration).SetDelay(delay).SetCurve(curve).SetEase(ease).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop);
        }
    }
}

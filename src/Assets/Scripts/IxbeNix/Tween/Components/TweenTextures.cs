/*
 * Steps a RawImage through an array of textures, and Reset looks up a RawImage on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Textures")]
    public sealed class TweenTextures : TweenComponent
    {
        [SerializeField]
        private RawImage _target;
        [SerializeField]
        private Texture[] _textures;

        public override UnityEngine.Object Target { get { return _target; } }

        /// <summary>
        /// A single texture gives nothing to switch to, so the array needs at least two entries.
        /// </summary>
        protected override bool IsValid { get { return _target && _textures.Length > 1; } }

        protected override void Reset()
        {
            _target = GetComponent<RawImage>();
        }

        protected override FlexiTween.Tweenable Build()
        {
            return FlexiTween.TweenTextures(_target, _textures).SetDuration(duration).SetDelay(delay).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop);
        }
    }
}

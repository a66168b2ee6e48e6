/*
 * Steps a UI Image or a SpriteRenderer through an array of sprites. _target chooses which of the
 * two references Target, IsValid and Build use. Reset picks the mode from whichever component is
 * on the object and prefers Image. The array must hold at least two sprites to be valid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Sprites")]
    public sealed class TweenSprites : TweenComponent
    {
        /// <summary>
        /// Which renderer receives the sprites. Every switch below throws for any other value.
        /// </summary>
        internal enum TargetType
        {
            Image,
            SpriteRenderer
        }

        [SerializeField]
        private TargetType _target;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private SpriteRenderer _spriteRenderer;
        [SerializeField]
        private Sprite[] _sprites;

        public override UnityEngine.Object Target
        {
            get
            {
                switch (_target)
                {
                    case TargetType.Image:
                        return _image;
                    case TargetType.SpriteRenderer:
                        return _spriteRenderer;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override bool IsValid
        {
            get
            {
                // Starts as the truth value of the chosen reference. The sprite count is checked
                // only when that reference is set.
                bool valid;
                switch (_target)
                {
                    case TargetType.Image:
                        valid = _image;
                        break;
                    case TargetType.SpriteRenderer:
                        valid = _spriteRenderer;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                if (valid)
                {
                    // One sprite gives no frames to step between, so more than one is needed. A
                    // length of 2 passes and a length of 1 fails.
                    valid = _sprites.Length > 1;
                }
                return valid;
            }
        }

        protected override void Reset()
        {
            // The assignment stores GetComponent's result and tests it in one step. When there is
            // no Image, _image becomes null and SpriteRenderer is tried next.
            if (_image = GetComponent<Image>())
            {
                _target = TargetType.Image;
            }
            else if (_spriteRenderer = GetComponent<SpriteRenderer>())
            {
                // If neither component exists, both references end up null and _target keeps its
                // previous value, so IsValid reports false.
                _target = TargetType.SpriteRenderer;
            }
        }

        protected override FlexiTween.Tweenable Build()
        {
            // Both TweenSprites overloads return a PathTweener, so the shared settings below apply
            // to either one.
            FlexiTween.PathTweener tweenable;
            switch (_target)
            {
                case TargetType.Image:
                    tweenable = FlexiTween.TweenSprites(_image, _sprites);
                    break;
                case TargetType.SpriteRenderer:
                    tweenable = FlexiTween.TweenSprites(_spriteRenderer, _sprites);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return tweenable.SetDuration(duration).SetDelay(delay).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop);
        }
    }
}

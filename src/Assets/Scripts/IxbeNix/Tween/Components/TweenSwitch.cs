/*
 * Swaps the sprite or texture of an Image, SpriteRenderer or RawImage between an on asset and an
 * off asset when a tween ends. Build creates a bare EaseTweener that animates no property. Its end
 * callback picks the off asset when the tween ran inversed and the on asset otherwise. Reset
 * chooses the mode from the components present, preferring Image, then SpriteRenderer, then
 * RawImage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Switch")]
    public sealed class TweenSwitch : TweenComponent
    {
        /// <summary>
        /// Image and SpriteRenderer use the sprite pair, and RawImage uses the texture pair.
        /// </summary>
        internal enum TargetType
        {
            Image,
            SpriteRenderer,
            RawImage
        }

        [SerializeField]
        private TargetType _target;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private SpriteRenderer _renderer;
        [SerializeField]
        private RawImage _rawImage;
        [SerializeField]
        private Sprite _onSprite;
        [SerializeField]
        private Sprite _offSprite;
        [SerializeField]
        private Texture2D _onTexture;
        [SerializeField]
        private Texture2D _offTexture;

        public override UnityEngine.Object Target
        {
            get
            {
                switch (_target)
                {
                    case TargetType.Image:
                        return _image;
                    case TargetType.SpriteRenderer:
                        return _renderer;
                    case TargetType.RawImage:
                        return _rawImage;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override bool IsValid
        {
            get
            {
                // Valid only when the chosen component and both assets of its pair are set. For
                // RawImage, for example, a missing _offTexture makes this false even if both
                // sprites are set.
                switch (_target)
                {
                    case TargetType.Image:
                        return _image && _onSprite && _offSprite;
                    case TargetType.SpriteRenderer:
                        return _renderer && _onSprite && _offSprite;
                    case TargetType.RawImage:
                        return _rawImage && _onTexture && _offTexture;
                    default:
                        // Unknown values report invalid here, while Target and the end callback
                        // throw for them.
                        return false;
                }
            }
        }

        protected override void Reset()
        {
            // Each assignment stores the lookup and tests it in one step. The first component
            // found fixes the mode, and if none is found _target is left as it was.
            if (_image = GetComponent<Image>())
            {
                _target = TargetType.Image;
            }
            else if (_renderer = GetComponent<SpriteRenderer>())
            {
                _target = TargetType.SpriteRenderer;
            }
            else if (_rawImage = GetComponent<RawImage>())
            {
                _target = TargetType.RawImage;
            }
        }

        protected override FlexiTween.Tweenable Build()
        {
            // Copies the mode at build time, so the end callback keeps the branch it was built
            // with even if _target changes later. The component and asset fields are still read
            // only when the tween ends.
            var target = _target;
            return new FlexiTween.EaseTweener().SetDuration(duration).SetDelay(delay).SetIgnoreTimeScale(ignoreTimeScale).SetInversed(inversed).SetLoop(loop).AddEnd(delegate(FlexiTween.Tweenable tweenable)
            {
                switch (target)
                {
                    case TargetType.Image:
                        // An inversed tween ends on _offSprite, and a forward one ends on
                        // _onSprite.
                        _image.sprite = tweenable.Inversed ? _offSprite : _onSprite;
                        break;
                    case TargetType.SpriteRenderer:
                        _renderer.sprite = tweenable.Inversed ? _offSprite : _onSprite;
                        break;
                    case TargetType.RawImage:
                        _rawImage.texture = tweenable.Inversed ? _offTexture : _onTexture;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }
    }
}

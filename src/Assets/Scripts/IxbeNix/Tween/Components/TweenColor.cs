/*
 * Animates the colour of one chosen target, which is a UI Graphic, a Light, or a Camera's
 * background, between serialized endpoints. The _target selector decides which of the three
 * reference fields every member reads. Reset fills that selector from whatever component sits on
 * the same GameObject. Build turns the enable flags and colours into an EaseTweener from
 * FlexiTween, then applies the shared timing, easing, direction and loop settings from the base
 * classes. The base class calls Build lazily the first time its Tweenable is read, so a bad
 * configuration surfaces then rather than at load.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Color")]
    public sealed class TweenColor : TweenEaseComponent
    {
        /// <summary>
        /// Chooses which reference field is used; the two fields not selected stay serialized but
        /// are ignored by every member here.
        /// </summary>
        internal enum TargetType
        {
            Graphic,
            Light,
            Camera
        }

        [SerializeField]
        private TargetType _target;
        [SerializeField]
        private Graphic _graphic;
        [SerializeField]
        private Light _light;
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private Color _from;
        [SerializeField]
        private Color _to;
        [SerializeField]
        private bool _enableFrom;
        [SerializeField]
        private bool _enableTo;

        /// <summary>
        /// Returns the selected reference, which can be null or a destroyed object when nothing was
        /// assigned.
        /// </summary>
        public override Object Target
        {
            get
            {
                switch (_target)
                {
                    case TargetType.Graphic:
                        return _graphic;
                    case TargetType.Light:
                        return _light;
                    case TargetType.Camera:
                        return _camera;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Relies on UnityEngine.Object's implicit bool conversion, which is false for null and for
        /// destroyed objects. A Camera also needs SolidColor clearing, because its background
        /// colour is only drawn in that mode.
        /// </summary>
        protected override bool IsValid
        {
            get
            {
                switch (_target)
                {
                    case TargetType.Graphic:
                        return _graphic;
                    case TargetType.Light:
                        return _light;
                    case TargetType.Camera:
                        return _camera && _camera.clearFlags == CameraClearFlags.SolidColor;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override void Reset()
        {
            // Each condition assigns the GetComponent result to its field and then tests it, so
            // Graphic wins over Light and Light over Camera. On an object with both an Image and a
            // Light, _graphic is set, while _light and _camera keep whatever they held before. If
            // no match exists, all three fields become null and _target and the colours stay
            // unchanged.
            if (_graphic = GetComponent<Graphic>())
            {
                _target = TargetType.Graphic;
                // Seeding both ends with the current colour makes a fresh component change nothing
                // until the colours are edited.
                _from = _to = _graphic.color;
            }
            else if (_light = GetComponent<Light>())
            {
                _target = TargetType.Light;
                _from = _to = _light.color;
            }
            else if (_camera = GetComponent<Camera>())
            {
                _target = TargetType.Camera;
                _from = _to = _camera.backgroundColor;
            }
        }

        protected override Tweenable Build()
        {
            EaseTweener tweener;
            // The two flags choose the factory: with both set, an explicit range is used; with
            // only one set, the From or To variant that takes just that endpoint is used.
            if (_enableFrom && _enableTo)
            {
                switch (_target)
                {
                    case TargetType.Graphic:
                        tweener = FlexiTween.TweenColor(_graphic, _from, _to);
                        break;
                    case TargetType.Light:
                        tweener = FlexiTween.TweenColor(_light, _from, _to);
                        break;
                    case TargetType.Camera:
                        tweener = FlexiTween.TweenColor(_camera, _from, _to);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (_enableFrom)
            {
                switch (_target)
                {
                    case TargetType.Graphic:
                        tweener = FlexiTween.TweenColorFrom(_graphic, _from);
                        break;
                    case TargetType.Light:
                        tweener = FlexiTween.TweenColorFrom(_light, _from);
                        break;
                    case TargetType.Camera:
                        tweener = FlexiTween.TweenColorFrom(_camera, _from);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (_enableTo)
            {
                switch (_target)
                {
                    case TargetType.Graphic:
                        tweener = FlexiTween.TweenColorTo(_graphic, _to);
                        break;
                    case TargetType.Light:
                        tweener = FlexiTween.TweenColorTo(_light, _to);
                        break;
                    case TargetType.Camera:
                        tweener = FlexiTween.TweenColorTo(_camera, _to);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // With neither endpoint enabled there is nothing to animate, so this throws out of
                // the first Tweenable read or out of Rebuild.
                throw new ArgumentException();
            }

            // These values are passed at build time, so changing duration, delay or the flags
            // afterwards takes effect only after Rebuild.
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

/*
 * Animates a Graphic, Light or Camera background through a serialized list of colours rather than
 * between two endpoints. The _target selector picks the reference field, Reset seeds the list from
 * the component found on the GameObject, and IsValid gates playback. Build hands the list to
 * FlexiTween.TweenColorPath and applies the base timing, direction and loop settings. It derives
 * from TweenComponent directly, so it carries no ease or curve settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Color Path")]
    public sealed class TweenColorPath : TweenComponent
    {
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
        /// <summary>
        /// Colour stops to pass through; IsValid requires at least two.
        /// </summary>
        [SerializeField]
        private Color[] _path;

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
        /// Besides a live target, the path needs two or more colours. Reset produces a one-colour
        /// path, so a freshly added component fails this check until a second stop is added.
        /// </summary>
        protected override bool IsValid
        {
            get
            {
                switch (_target)
                {
                    case TargetType.Graphic:
                        return _graphic && _path.Length > 1;
                    case TargetType.Light:
                        return _light && _path.Length > 1;
                    case TargetType.Camera:
                        // A camera's background colour is only drawn with SolidColor clearing,
                        // hence the extra check.
                        return _camera && _camera.clearFlags == CameraClearFlags.SolidColor && _path.Length > 1;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override void Reset()
        {
            // The assign-and-test order gives Graphic priority over Light and Light over Camera;
            // the chosen target's current colour becomes the only path entry.
            if (_graphic = GetComponent<Graphic>())
            {
                _target = TargetType.Graphic;
                _path = new[] { _graphic.color };
            }
            else if (_light = GetComponent<Light>())
            {
                _target = TargetType.Light;
                _path = new[] { _light.color };
            }
            else if (_camera = GetComponent<Camera>())
            {
                _target = TargetType.Camera;
                _path = new[] { _camera.backgroundColor };
            }
        }

        /// <summary>
        /// Build does not check the path length itself; Tween calls IsValid before playing, but
        /// reading Tweenable directly builds without that check.
        /// </summary>
        protected override Tweenable Build()
        {
            Tweener tweener;
            switch (_target)
            {
                case TargetType.Graphic:
                    tweener = FlexiTween.TweenColorPath(_graphic, _path);
                    break;
                case TargetType.Light:
                    tweener = FlexiTween.TweenColorPath(_light, _path);
                    break;
                case TargetType.Camera:
                    tweener = FlexiTween.TweenColorPath(_camera, _path);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Only timing, direction and loop are applied, since this class has no ease or curve
            // fields.
            return tweener
                  .SetDuration(duration)
                  .SetDelay(delay)
                  .SetIgnoreTimeScale(ignoreTimeScale)
                  .SetInversed(inversed)
                  .SetLoop(loop);
        }
    }
}

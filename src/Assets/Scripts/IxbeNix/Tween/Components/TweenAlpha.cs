/*
 * Tweens the opacity of a CanvasGroup, a RectTransform or a Camera, picked by _target. Build first
 * disposes the tweener from a previous Build. It then creates a from-to, from-only or to-only
 * tweener according to _enableFrom and _enableTo, keeps it in _tweenable and applies the base
 * timing settings. Only from-to mode accepts a RectTransform; the single-ended modes handle only
 * CanvasGroup and Camera.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Alpha")]
    public sealed class TweenAlpha : TweenEaseComponent
    {
        public enum TargetType
        {
            CanvasGroup,
            RectTransform,
            Camera,
        }

        /// <summary>
        /// Selects which of _group, _rect and _camera is used; the other two references are
        /// ignored.
        /// </summary>
        [SerializeField]
        private TargetType _target;

        [SerializeField]
        private CanvasGroup _group;

        [SerializeField]
        private RectTransform _rect;

        [SerializeField]
        private Camera _camera;

        [SerializeField]
        private float _from;

        [SerializeField]
        private float _to;

        /// <summary>
        /// Passed to the tweener only for RectTransform targets.
        /// </summary>
        [SerializeField]
        private bool _persistent;

        [SerializeField]
        private bool _enableFrom;

        [SerializeField]
        private bool _enableTo;

        /// <summary>
        /// Kept between builds so that the next Build, or an outside Cleanup call, can dispose it.
        /// </summary>
        private FlexiTween.EaseTweener _tweenable;

        public override Object Target
        {
            get
            {
                switch (_target)
                {
                    case TargetType.CanvasGroup:
                        return _group;
                    case TargetType.RectTransform:
                        return _rect;
                    case TargetType.Camera:
                        return _camera;
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        protected override bool IsValid
        {
            get
            {
                switch (_target)
                {
                    case TargetType.CanvasGroup:
                        return _group;
                    case TargetType.RectTransform:
                        return _rect;
                    case TargetType.Camera:
                        // A Camera is accepted only when its clear flags are SolidColor; any other
                        // clear mode makes the component invalid.
                        return _camera && _camera.clearFlags == CameraClearFlags.SolidColor;
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        protected override void Reset()
        {
            // Each assignment happens before its test, so the first component found, in the order
            // CanvasGroup, RectTransform, Camera, decides the mode. Fields after a match keep
            // their old values, and if nothing is found, _target is left unchanged.
            if (_group = GetComponent<CanvasGroup>())
            {
                _target = TargetType.CanvasGroup;
            }
            else if (_rect = GetComponent<RectTransform>())
            {
                _target = TargetType.RectTransform;
            }
            else if (_camera = GetComponent<Camera>())
            {
                _target = TargetType.Camera;
            }
        }

        protected override Tweenable Build()
        {
            // Releases the tweener from an earlier Build before a new one replaces _tweenable.
            Cleanup();

            if (_enableFrom && _enableTo)
            {
                switch (_target)
                {
                    case TargetType.CanvasGroup:
                        _tweenable = FlexiTween.TweenAlpha(_group, _from, _to);
                        break;
                    case TargetType.RectTransform:
                        // Only RectTransform tweeners take the persistent flag.
                        _tweenable = FlexiTween.TweenAlpha(_rect, _from, _to).SetPersistent(_persistent);
                        break;
                    case TargetType.Camera:
                        _tweenable = FlexiTween.TweenAlpha(_camera, _from, _to);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (_enableFrom)
            {
                // RectTransform is not handled in from-only or to-only mode and falls through to
                // the throw.
                switch (_target)
                {
                    case TargetType.CanvasGroup:
                        _tweenable = FlexiTween.TweenAlphaFrom(_group, _from);
                        break;
                    case TargetType.Camera:
                        _tweenable = FlexiTween.TweenAlphaFrom(_camera, _from);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (_enableTo)
            {
                switch (_target)
                {
                    case TargetType.CanvasGroup:
                        _tweenable = FlexiTween.TweenAlphaTo(_group, _to);
                        break;
                    case TargetType.Camera:
                        _tweenable = FlexiTween.TweenAlphaTo(_camera, _to);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // Reached when neither end is enabled.
                throw new ArgumentException();
            }

            // The base component's timing settings apply to whichever tweener was built.
            return _tweenable
                .SetDuration(duration)
                .SetDelay(delay)
                .SetCurve(curve)
                .SetEase(ease)
                .SetIgnoreTimeScale(ignoreTimeScale)
                .SetInversed(inversed)
                .SetLoop(loop)
                ;
        }

        /// <summary>
        /// Does nothing when no tweener has been built yet or when the tweener does not implement
        /// IDisposable, since a null reference fails the is test.
        /// </summary>
        public void Cleanup()
        {
            if (_tweenable is IDisposable)
            {
                ((IDisposable)_tweenable).Dispose();
            }
        }
    }
}

/*
 * Base for tracked-scene content that moves to a camera-relative overlay pose when the target is
 * lost and returns to its own pose when tracking comes back. Start records the original transform,
 * and the lost and tracked callbacks stop any running motion before starting the opposite tween.
 * The overlay pose is TransformPoint of OverlayPosition and the camera rotation times
 * OverlayRotation, turned 180 degrees about x on Android with the front camera. Subclasses supply
 * the pose, duration and easing, and can turn all of this off with EnableOverlay.
 */
#region Using Directives

using System.Collections;
using Ixvalin.ComponentModel.EventSystem;
using IxbeNix.Tween;
using static IxbeNix.Tween.EasingCurve;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;
using Application = UnityEngine.Application;
using Camera = UnityEngine.Camera;
using CameraDevice = Vuforia.CameraDevice;
using RuntimePlatform = UnityEngine.RuntimePlatform;

#endregion

namespace Ixvalin.ComponentModel
{
    public abstract class SceneViewModel : VuforiaViewModel
    {
        #region Fields

        /// <summary>
        /// The original pose is captured in Start only when the overlay is enabled, and it is what
        /// the return tween and JumpToOriginal restore.
        /// </summary>
        protected Vector3 originalPosition;
        protected Quaternion originalRotation;
        protected Vector3 originalScale;
        /// <summary>
        /// Selects how LerpToOriginal picks its starting pose. Every method here clears it after
        /// use.
        /// </summary>
        protected bool transformed;
        /// <summary>
        /// Viewport coordinates used as the return tween's start when transformed is set.
        /// </summary>
        protected Vector3 viewportPosition;

        #endregion

        #region Properties

        protected abstract bool EnableOverlay { get; }
        protected abstract Vector3 OverlayPosition { get; }
        protected abstract Vector3 OverlayRotation { get; }
        protected abstract float OverlayDuration { get; }
        protected abstract EaseType OverlayEase { get; }

        #endregion

        #region Constructors

        protected SceneViewModel()
        {
        }

        #endregion

        #region Unity Messages

        protected virtual void Start()
        {
            if (!EnableOverlay)
            {
                return;
            }

            originalPosition = transform.position;
            originalRotation = transform.rotation;
            originalScale = transform.localScale;

            // Content that starts while the target is already lost appears straight at the overlay
            // pose, without a tween.
            if (VuforiaState == VuforiaState.Lost)
            {
                JumpToOverlay();
            }
        }

        #endregion

        #region EventListener Methods

        [EventCallback(ApplicationEvent.TargetLost)]
        protected virtual void OnLost()
        {
            if (!EnableOverlay)
            {
                return;
            }

            // Stopping all coroutines first keeps a return tween that is still running from
            // fighting the new one.
            StopAllCoroutines();
            StartCoroutine(LerpToOverlay());
        }

        [EventCallback(ApplicationEvent.TargetTracked)]
        protected virtual void OnTracked()
        {
            if (!EnableOverlay)
            {
                return;
            }

            StopAllCoroutines();
            StartCoroutine(LerpToOriginal());
        }

        #region Public Methods

        /// <summary>
        /// Returns the combined position, rotation and scale tweens for the caller to run as a
        /// coroutine. The scale target is originalScale, so the overlay keeps the original size.
        /// </summary>
        public IEnumerator LerpToOverlay()
        {
            Vector3 position = Camera.main.transform.TransformPoint(OverlayPosition);
            Quaternion rotation = Camera.main.transform.rotation * Quaternion.Euler(OverlayRotation);
            if (Application.platform == RuntimePlatform.Android && CameraDirection == CameraDevice.CameraDirection.CAMERA_FRONT)
            {
                rotation *= Quaternion.Euler(180.0f, 0.0f, 0.0f);
            }

            transformed = false;
            return FlexiTween.TweenPositionTo(transform, position)
                             .SetDuration(OverlayDuration).SetEase(OverlayEase)
                             * FlexiTween.TweenRotationTo(transform, rotation)
                                         .SetDuration(OverlayDuration).SetEase(OverlayEase)
                             * FlexiTween.TweenScaleTo(transform, originalScale)
                                         .SetDuration(OverlayDuration).SetEase(OverlayEase);
        }

        /// <summary>
        /// First snaps the object to a start pose, then tweens it back. The start is the overlay
        /// pose when transformed is clear. When it is set, the object keeps its current rotation
        /// and is placed at viewportPosition converted to world space.
        /// </summary>
        public IEnumerator LerpToOriginal()
        {
            if (!transformed)
            {
                transform.rotation = Camera.main.transform.rotation*Quaternion.Euler(OverlayRotation);
            }
            else
            {
                Quaternion cache = Quaternion.Inverse(Camera.main.transform.rotation)*transform.rotation;
                transform.rotation = Camera.main.transform.rotation*cache;
            }

            if (Application.platform == RuntimePlatform.Android && CameraDirection == CameraDevice.CameraDirection.CAMERA_FRONT)
            {
                transform.rotation *= Quaternion.Euler(180.0f, 0.0f, 0.0f);
            }

            transform.position = transformed
                ? Camera.main.ViewportToWorldPoint(viewportPosition)
                : Camera.main.transform.TransformPoint(OverlayPosition);
            transformed = false;

            return FlexiTween.TweenPositionTo(transform, originalPosition)
                             .SetDuration(OverlayDuration).SetEase(OverlayEase)
                             * FlexiTween.TweenRotationTo(transform, originalRotation)
                                         .SetDuration(OverlayDuration).SetEase(OverlayEase)
                             * FlexiTween.TweenScaleTo(transform, originalScale)
                                         .SetDuration(OverlayDuration).SetEase(OverlayEase);
        }

        /// <summary>
        /// Unlike the tween, this leaves localScale as it is.
        /// </summary>
        public void JumpToOverlay()
        {
            transform.position = Camera.main.transform.TransformPoint(OverlayPosition);
            transform.rotation = Camera.main.transform.rotation*Quaternion.Euler(OverlayRotation);
            if (Application.platform == RuntimePlatform.Android && CameraDirection == CameraDevice.CameraDirection.CAMERA_FRONT)
            {
                transform.rotation *= Quaternion.Euler(180.0f, 0.0f, 0.0f);
            }
            transformed = false;
        }

        public void JumpToOriginal()
        {
            transform.position = originalPosition;
            transform.rotation = originalRotation;
            transform.localScale = originalScale;
            transformed = false;
        }

        #endregion

        #endregion
    }
}

/*
 * Supplies the base scene view model's overlay settings (on or off, position, rotation, duration
 * and easing) from fields tagged with configuration keys.
 */
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using IxbeNix.Tween;
using IxbeNix.Tween.Apply;
using TouchScript.Hit;
using UnityEngine;
using UnityEngine.SceneManagement;

// ReSharper disable once CheckNamespace
namespace Ixvalin.ComponentModel
{
    public class LoadingSceneViewModel : SceneViewModel
    {
        [Configurable("overlay.load.position")]
        private Vector3 _overlayPosition;

        [Configurable("overlay.load.rotation")]
        private Vector3 _overlayRotation;

        [Configurable("overlay.load.duration")]
        private float _overlayDuration;

        [Configurable("overlay.load.ease")]
        private EasingCurve.EaseType _overlayEase;

        /// <summary>
        /// Starts as true; the other fields start at their type defaults, such as zero vectors and
        /// zero duration.
        /// </summary>
        [Configurable("overlay.load.enabled")]
        private bool _overlay = true;

        public LoadingSceneViewModel()
        {
        }


        /// <summary>
        /// These overrides are sealed, so subclasses such as the progress pie cannot change where
        /// the overlay values come from.
        /// </summary>
        protected sealed override bool EnableOverlay
        {
            get { return _overlay; }
        }

        protected sealed override float OverlayDuration
        {
            get { return _overlayDuration; }
        }

        protected sealed override Vector3 OverlayPosition
        {
            get { return _overlayPosition; }
        }

        protected sealed override EasingCurve.EaseType OverlayEase
        {
            get { return _overlayEase; }
        }

        protected sealed override Vector3 OverlayRotation
        {
            get { return _overlayRotation; }
        }
    }
}

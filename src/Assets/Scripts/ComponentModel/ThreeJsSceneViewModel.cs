/*
 * Sealed scene view model whose interaction switches and overlay settings all come from
 * configuration keys.
 */
#region Using Directives

using Ixvalin.ComponentModel.Configuration;
using static IxbeNix.Tween.EasingCurve;
using UnityEngine;

#endregion

namespace Ixvalin.ComponentModel
{
    public sealed class ThreeJsSceneViewModel : ThreeDSceneViewModel
    {
        #region Fields

        /// <summary>
        /// An unconfigured position stays Vector3.zero, and TransformPoint of zero is the camera's
        /// own position, so the overlay would sit at the camera.
        /// </summary>
        [Configurable("overlay.js.position")]
        private Vector3 _overlayPosition;

        [Configurable("overlay.js.rotation")]
        private Vector3 _overlayRotation;

        [Configurable("overlay.js.duration")]
        private float _overlayDuration;

        [Configurable("overlay.js.ease")]
        private EaseType _overlayEase;

        /// <summary>
        /// The four interaction switches and the overlay switch default to true when their keys are
        /// not configured.
        /// </summary>
        [Configurable("interaction.js.enabled")]
        private bool _interaction = true;

        [Configurable("interaction.js.translate")]
        private bool _translate = true;

        [Configurable("interaction.js.zoom")]
        private bool _zoom = true;

        [Configurable("interaction.js.rotate")]
        private bool _rotate = true;

        [Configurable("overlay.js.enabled")]
        private bool _overlay = true;

        #endregion

        #region Constructors

        public ThreeJsSceneViewModel()
        {
        }

        #endregion

        #region Properties

        public override bool Interactable
        {
            get { return _interaction; }
        }

        public override bool Translatable
        {
            get { return _translate; }
        }

        public override bool Zoomable
        {
            get { return _zoom; }
        }

        public override bool Rotatable
        {
            get { return _rotate; }
        }

        /// <summary>
        /// When false, SceneViewModel's Start and its lost and tracked callbacks return straight
        /// away, and the original pose is never recorded.
        /// </summary>
        protected override bool EnableOverlay
        {
            get { return _overlay; }
        }

        protected override float OverlayDuration
        {
            get { return _overlayDuration; }
        }

        protected override Vector3 OverlayPosition
        {
            get { return _overlayPosition; }
        }

        protected override EaseType OverlayEase
        {
            get { return _overlayEase; }
        }

        protected override Vector3 OverlayRotation
        {
            get { return _overlayRotation; }
        }

        #endregion
    }
}

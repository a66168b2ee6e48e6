/*
 * Holds the overlay and touch-interaction settings for a 3D scene as configurable fields and
 * exposes them through the base class's overridable properties. The base reads them without
 * knowing where they came from, and the fields are protected so a subclass can overwrite them
 * before use.
 */
using Ixvalin.ComponentModel.Configuration;
using static IxbeNix.Tween.EasingCurve;
using UnityEngine;

namespace Ixvalin.ComponentModel {
	public class UnitySceneViewModel : ThreeDSceneViewModel {
		#region Fields

		/// <summary>
		/// Until configuration sets them, the vectors and duration are zero, the ease is the enum's
		/// default, and each bool below starts true.
		/// </summary>
		[Configurable("overlay.unity.position")]
		protected Vector3 overlayPosition;
		[Configurable("overlay.unity.rotation")]
		protected Vector3 overlayRotation;
		[Configurable("overlay.unity.duration")]
		protected float overlayDuration;
		[Configurable("overlay.unity.ease")]
		protected EaseType overlayEase;
		[Configurable("interaction.unity.enabled")]
		protected bool interaction = true;
		[Configurable("interaction.unity.translate")]
		protected bool translate = true;
		[Configurable("interaction.unity.zoom")]
		protected bool zoom = true;
		[Configurable("interaction.unity.rotate")]
		protected bool rotate = true;
		[Configurable("overlay.unity.enabled")]
		protected bool overlay = true;

		#endregion

		#region Properties

		/// <summary>
		/// Interactable is kept separate from the three gesture flags; each getter returns its own
		/// field as is, with no combining.
		/// </summary>
		public override bool Interactable {
			get { return interaction; }
		}

		public override bool Translatable {
			get { return translate; }
		}

		public override bool Zoomable {
			get { return zoom; }
		}

		public override bool Rotatable {
			get { return rotate; }
		}

		protected override bool EnableOverlay {
			get { return overlay; }
		}

		protected override float OverlayDuration {
			get { return overlayDuration; }
		}

		protected override Vector3 OverlayPosition {
			get { return overlayPosition; }
		}

		protected override EaseType OverlayEase {
			get { return overlayEase; }
		}

		protected override Vector3 OverlayRotation {
			get { return overlayRotation; }
		}

		#endregion
	}
}

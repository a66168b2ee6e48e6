/*
 * Supplies the interaction switches and overlay animation settings of a 2D canvas scene to
 * InteractableSceneViewModel, which reads them through the overridden properties. Each property
 * only returns its Configurable field.
 */
using UnityEngine;
using static IxbeNix.Tween.EasingCurve;
using Ixvalin.ComponentModel.Configuration;

namespace Ixvalin.ComponentModel
{
	[RequireComponent(typeof(Canvas))]
	public sealed class TwoDSceneViewModel : InteractableSceneViewModel
	{
		#region Configurations

		/// <summary>
		/// The four interaction switches and the overlay switch start as true from their
		/// initializers.
		/// </summary>
		[Configurable("interaction.2d.enabled")]
		bool _interaction = true;

		[Configurable("interaction.2d.translate")]
		bool _translate = true;
		[Configurable("interaction.2d.zoom")]
		bool _zoom = true;
		[Configurable("interaction.2d.rotate")]
		bool _rotate = true;

		[Configurable("overlay.2d.enabled")]
		bool _overlay = true;

		/// <summary>
		/// Position, rotation and duration have no initializer, so they stay zero unless
		/// configuration sets them.
		/// </summary>
		[Configurable("overlay.2d.position")]
		Vector3 _overlayPosition;

		[Configurable("overlay.2d.rotation")]
		Vector3 _overlayRotation;

		[Configurable("overlay.2d.duration")]
		float _overlayDuration;

		[Configurable("overlay.2d.ease")]
		EaseType _overlayEase;

		#endregion

		#region Interaction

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

		#endregion

		#endregion

		#region Overlay

		#region Properties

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

		#endregion
	}
}

/*
 * Drives the Vuforia camera device from application events and commands: pause and resume,
 * switching between front and back cameras, stopping tracking and triggering focus. The inherited
 * Paused flag makes a repeated pause or resume a no-op. On Loaded, the focus mode becomes
 * continuous autofocus if it is configured and the device accepts it, and trigger autofocus
 * otherwise. TriggerFocus reapplies that mode. A direction change fully restarts the camera.
 */
using UnityEngine;
using Vuforia;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel
{
	public sealed class TrackingViewModel : VuforiaViewModel
	{
		#region Configurations

		[Configurable("vuforia.camera.autofocus")]
		bool _autoFocus;

		#endregion

		#region Properties

		public CameraDevice.FocusMode FocusMode {
			get { return _focusMode; }
			set
			{
				if (_focusMode == value)
					return;

				_focusMode = value;
				OnPropertyChanged("FocusMode");
			}
		}

		#endregion

		#region State

		/// <summary>
		/// Holds the mode chosen on Loaded; until then it is the enum's default value.
		/// </summary>
		CameraDevice.FocusMode _focusMode;

		#endregion

		#region Construction

		public TrackingViewModel()
		{
		}

		#endregion

		#region Application Events and Commands

		[EventCallback(ApplicationEvent.Paused)]
		void OnPause()
		{
			if (Paused)
				return;

			// The camera is stopped only if it is active, but Paused is set either way.
			if (CameraDevice.Instance.IsActive())
				CameraDevice.Instance.Stop();
			Paused = true;
		}

		[EventCallback(ApplicationEvent.Resumed)]
		void OnResume()
		{
			if (!Paused)
				return;

			if (!CameraDevice.Instance.IsActive())
				CameraDevice.Instance.Start();
			Paused = false;
		}

		[EventCallback(ApplicationCommand.SwitchCamera)]
		void OnSwitchCamera()
		{
			switch (CameraDirection) {
			// CAMERA_DEFAULT is treated as back, so the first switch from the default goes to the
			// front camera.
			case CameraDevice.CameraDirection.CAMERA_DEFAULT:
			case CameraDevice.CameraDirection.CAMERA_BACK:
				CameraDirection = CameraDevice.CameraDirection.CAMERA_FRONT;
				break;

			case CameraDevice.CameraDirection.CAMERA_FRONT:
				CameraDirection = CameraDevice.CameraDirection.CAMERA_BACK;
				break;
			}
		}

		[EventCallback(ApplicationCommand.StopTracking)]
		void OnStopTracking()
		{
			VuforiaState = VuforiaState.Idle;
		}

		[EventCallback(ApplicationCommand.TriggerFocus)]
		void OnTriggerFocus()
		{
			CameraDevice.Instance.SetFocusMode(FocusMode);
		}

		#endregion

		#region Unity Events

		protected override void OnApplicationStateChanged(ApplicationState state)
		{
			base.OnApplicationStateChanged(state);

			switch (state) {
			case ApplicationState.Loaded:
				// Because && short-circuits, SetFocusMode is tried only when autofocus is
				// configured; if the device refuses it, the fallback is trigger autofocus.
				FocusMode = _autoFocus
					&& CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO)
					? CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO
					: CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO;
				break;
			}
		}

		#endregion

		#region Vuforia Handlers

		protected override void OnCameraDirectionChanged(CameraDevice.CameraDirection direction)
		{
			base.OnCameraDirectionChanged(direction);

			// Stop and Deinit camera component
			CameraDevice.Instance.Stop();
			// The camera must be stopped and deinitialized before Init can be called with the new
			// direction.
			CameraDevice.Instance.Deinit();

			// Restart camera
			if (WebCamTexture.devices.Length < 2)
				direction = CameraDevice.CameraDirection.CAMERA_DEFAULT;
			CameraDevice.Instance.Init(direction);
			CameraDevice.Instance.Start();
		}

		#endregion
	}
}

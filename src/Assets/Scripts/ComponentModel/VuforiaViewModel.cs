/*
 * Keeps AR tracking state, mode, pause and preview flags in static fields, so every instance of
 * every subclass reads the same values. Setters ignore unchanged values. Most setters queue an
 * application event instead of notifying directly, and the callbacks below turn that delivered
 * event into PropertyChanged, so the notification comes from the event and not from the setter.
 */
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel {
	public abstract class VuforiaViewModel : ApplicationViewModel {
		#region Fields

		private static VuforiaState _vuforiaState;
		private static VuforiaMode _vuforiaMode;
		private static VuforiaState _lastVuforiaState;
		private static bool _paused;
		private static bool _isPreview;

		#endregion

		#region Constructors

		protected VuforiaViewModel() {
			
		}

		#endregion

		#region Properties

		public VuforiaState LastVuforiaState {
			get { return _lastVuforiaState; }
		}

		public VuforiaState VuforiaState {
			get { return _vuforiaState; }
			protected set {
				if (_vuforiaState == value) return;
				// Recorded only on a real change: going from Lost to Tracked leaves
				// LastVuforiaState as Lost.
				_lastVuforiaState = _vuforiaState;
				_vuforiaState = value;
				EventDispatcher.QueueEvent(this, ApplicationEvent.VuforiaStateChanged, VuforiaState);
			}
		}

		public VuforiaMode VuforiaMode {
			get { return _vuforiaMode; }
			protected set {
				if (_vuforiaMode == value) return;
				_vuforiaMode = value;
				EventDispatcher.QueueEvent(this, ApplicationEvent.VuforiaModeChanged, VuforiaMode);
			}
		}

		public Vuforia.CameraDevice.CameraDirection CameraDirection {
			get { return Vuforia.CameraDevice.Instance.GetCameraDirection(); }
			protected set {
				// Nothing is stored here. The setter only queues CameraDirectionChanged with the
				// requested value when it differs from the device's direction, and the getter
				// keeps reading the device.
				if (Vuforia.CameraDevice.Instance.GetCameraDirection() == value) return;
				EventDispatcher.QueueEvent(this, ApplicationEvent.CameraDirectionChanged, value);
			}
		}

		public bool Paused {
			get { return _paused; }
			protected set {
				if (_paused == value) return;
				_paused = value;
				// Unlike the other setters, Paused raises PropertyChanged directly, with no event.
				OnPropertyChanged("Paused");
			}
		}

		public bool IsPreview {
			get { return _isPreview; }
			protected set {
				if(_isPreview == value) return;
				_isPreview = value;
				EventDispatcher.QueueEvent(this, ApplicationEvent.PreviewStateChanged, IsPreview);
			}
		}

		#endregion

		#region Custom Event Handlers

		[EventCallback(ApplicationEvent.VuforiaStateChanged)]
		protected virtual void OnVuforiaStateChanged(VuforiaState state) {
			OnPropertyChanged("VuforiaState");
		}

		[EventCallback(ApplicationEvent.VuforiaModeChanged)]
		protected virtual void OnVuforiaModeChanged(VuforiaMode mode) {
			OnPropertyChanged("VuforiaMode");
		}

		[EventCallback(ApplicationEvent.PreviewStateChanged)]
		protected virtual void OnPreviewStateChanged(bool state) {
			OnPropertyChanged("IsPreview");
		}

		[EventCallback(ApplicationEvent.CameraDirectionChanged)]
		protected virtual void OnCameraDirectionChanged(Vuforia.CameraDevice.CameraDirection direction) {
			OnPropertyChanged("CameraDirection");
		}

		#endregion
	}
}

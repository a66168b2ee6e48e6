/*
 * Connects Vuforia tracking callbacks on an image target to application events and shared tracking
 * state. Awake registers the component with the ImageTargetBehaviour on the same GameObject, after
 * which Vuforia reports status changes through OnTrackableStateChanged. TRACKED raises
 * TargetTracked, sets CurrentTrackable and sets VuforiaState to Tracked. A loss either raises
 * TargetLost or queues TargetDisposing, depending on persistent.
 */
using Vuforia;
using UnityEngine;
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel
{
	[RequireComponent(typeof(ImageTargetBehaviour))]
	public abstract class TrackableViewModel : TargetViewModel, ITrackableEventHandler
	{
		#region Configurations

		public int uid = -999;
		/// <summary>
		/// Chooses how a loss is reported: true raises TargetLost right away, false queues
		/// TargetDisposing.
		/// </summary>
		public bool persistent = true;

		#endregion

		#region Construction

		protected TrackableViewModel()
		{
		}

		#endregion

		#region Unity Event

		void ITrackableEventHandler.OnTrackableStateChanged(
			TrackableBehaviour.Status previousStatus,
			TrackableBehaviour.Status newStatus)
		{
			switch (newStatus) {
			case TrackableBehaviour.Status.NOT_FOUND:
				// A change from UNKNOWN to NOT_FOUND is ignored, so only a target that had held
				// another status counts as lost.
				if (previousStatus != TrackableBehaviour.Status.UNKNOWN) {
					// Target lost
					if (persistent) {
						// For persistent targets, raise a TargetLost event
						EventDispatcher.TriggerEvent<ApplicationEvent>(this, ApplicationEvent.TargetLost);
						VuforiaState = VuforiaState.Lost;
					} else {
						// For a one-time target, queue the disposing event instead of raising it immediately
						EventDispatcher.QueueEvent<ApplicationEvent>(this, ApplicationEvent.TargetDisposing);
					}
				}
				break;

			case TrackableBehaviour.Status.UNKNOWN:
			case TrackableBehaviour.Status.UNDEFINED:
			case TrackableBehaviour.Status.DETECTED:
				break;

			case TrackableBehaviour.Status.TRACKED:
				EventDispatcher.TriggerEvent<ApplicationEvent>(this, ApplicationEvent.TargetTracked);
				CurrentTrackable = this;
				VuforiaState = VuforiaState.Tracked;
				break;

			// Extended tracking changes nothing, so the last Tracked state stands.
			case TrackableBehaviour.Status.EXTENDED_TRACKED:
				break;
			}
		}

		#endregion

		#region Inheritance

		protected override void Awake()
		{
			base.Awake();

			var behaviour = GetComponent<ImageTargetBehaviour>();
			behaviour.RegisterTrackableEventHandler(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Runs after base cleanup so that listeners of TargetState see the target as
			// destroyed.
			TargetState = TargetState.Destroyed;
		}

		#endregion
	}
}

/*
 * Bridges a PlayMaker state machine on the same object to the scene view model. At start it copies
 * overlay and interaction settings from FSM variables over the configured fields. After that it
 * keeps the FSM's "tracked" and "paused" bools in step with tracking changes and application pause
 * events, and sends the FSM a matching event each time. The variable is always written before the
 * event is sent, so states entered by that event read the new value.
 */
using Ixvalin.ComponentModel.EventSystem;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Ixvalin.ComponentModel {
	[RequireComponent(typeof(PlayMakerFSM))]
	public sealed class UnityPlayMakerViewModel : UnitySceneViewModel {
		protected override void Start() {
			var variables = GetComponent<PlayMakerFSM>().FsmVariables;
			// Each lookup is optional: a null result leaves the field at its configured value. The
			// FSM variable named "interactable" feeds the interaction field.
			var overlay = variables.FindFsmBool("overlay");
			if (overlay != null) this.overlay = overlay.Value;
			var position = variables.FindFsmVector3("overlayPosition");
			if (position != null) overlayPosition = position.Value;
			var rotation = variables.FindFsmVector3("overlayRotation");
			if (rotation != null) overlayRotation = rotation.Value;
			var duration = variables.FindFsmFloat("overlayDuration");
			if (duration != null) overlayDuration = duration.Value;
			var interaction = variables.FindFsmBool("interactable");
			if (interaction != null) this.interaction = interaction.Value;
			var translate = variables.FindFsmBool("translate");
			if (translate != null) this.translate = translate.Value;
			var zoom = variables.FindFsmBool("zoom");
			if (zoom != null) this.zoom = zoom.Value;
			var rotate = variables.FindFsmBool("rotate");
			if (rotate != null) this.rotate = rotate.Value;

			// Pushes the tracking state current at start into the FSM, so the FSM doesn't wait for
			// the next change; states other than Tracked and Lost send nothing.
			switch (VuforiaState) {
				case VuforiaState.Tracked:
					var tracked = variables.FindFsmBool("tracked");
					if (tracked != null) tracked.Value = true; 
					GetComponent<PlayMakerFSM>().SendEvent("OnTracked");
					break;
				case VuforiaState.Lost:
					var lost = variables.FindFsmBool("tracked");
					if (lost != null) lost.Value = false;
					GetComponent<PlayMakerFSM>().SendEvent("OnLost");
					break;
			}
			// Runs after the fields are overwritten, so anything the base reads from them sees the
			// FSM values.
			base.Start();
		}

		protected override void OnTracked() {
			base.OnTracked();
			var machine = GetComponent<PlayMakerFSM>();
			var variables = machine.FsmVariables;
			var tracked = variables.FindFsmBool("tracked");
			if (tracked != null) tracked.Value = true;
			machine.SendEvent("OnTracked");
		}

		protected override void OnLost() {
			base.OnLost();
			var machine = GetComponent<PlayMakerFSM>();
			var variables = machine.FsmVariables;
			var tracked = variables.FindFsmBool("tracked");
			if (tracked != null) tracked.Value = false;
			machine.SendEvent("OnLost");
		}

		[EventCallback(ApplicationEvent.Paused)]
		private void OnPause() {
			var machine = GetComponent<PlayMakerFSM>();
			var variables = machine.FsmVariables;
			var paused = variables.FindFsmBool("paused");
			if (paused != null) paused.Value = true;
			machine.SendEvent("OnTrackingPaused");
		}

		[EventCallback(ApplicationEvent.Resumed)]
		private void OnResume() {
			var machine = GetComponent<PlayMakerFSM>();
			var variables = machine.FsmVariables;
			var paused = variables.FindFsmBool("paused");
			if (paused != null) paused.Value = false;
			machine.SendEvent("OnTrackingResumed");
		}
	}
}

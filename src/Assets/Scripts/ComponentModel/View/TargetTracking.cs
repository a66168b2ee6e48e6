/*
 * Shows the tracking header while the camera is looking for a target and hides it otherwise,
 * driven by application and tracking state callbacks from the view model. In trigger-auto focus
 * mode it makes the whole view tappable and turns each tap into a focus command. Button handlers
 * send stop-tracking and camera-switch commands.
 */
using IxbeNix.Tween;
using static IxbeNix.Tween.EasingCurve;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using UnityEngine;
using Vuforia;
using TouchScript.Gestures;
using UnityEngine.UI; 

namespace Ixvalin.ComponentModel.View
{
    // Target Tracking View.
    [RequireComponent(typeof(TrackingViewModel))]
    public sealed class TargetTracking : UIView<TrackingViewModel>
    {
        // Header.
        [SerializeField]
        RectTransform _header;

        // Content.
        [SerializeField]
        RectTransform _content;

        /// <summary>
        /// When the previous tracking state was Idle, the header jumps with zero duration instead
        /// of sliding.
        /// </summary>
        protected override void OnShow(float duration, EaseType easeType)
        {
            base.OnShow(duration, easeType);

            FlexiTween.TweenAlignmentTo(_header, FlexiTween.VerticalAlignment.TopOnTop)
                      .SetDuration(Context.LastVuforiaState == VuforiaState.Idle ? 0 : duration)
                      .SetEase(easeType)
                      .StartWith(this);
        }

        /// <summary>
        /// Same zero-duration rule as OnShow.
        /// </summary>
        protected override void OnHide(float duration, EaseType easeType)
        {
            base.OnHide(duration, easeType);

            FlexiTween.TweenAlignmentTo(_header, FlexiTween.VerticalAlignment.BottomOnTop)
                      .SetDuration(Context.LastVuforiaState == VuforiaState.Idle ? 0 : duration)
                      .SetEase(easeType)
                      .StartWith(this);
        }

        // Handle application state changes.
        [PropertyChangedCallback("ApplicationState")]
        void OnApplicationStateChanged()
        {
            switch (Context.ApplicationState)
            {
                case ApplicationState.None:
                case ApplicationState.Loading: Hide(); break;
            }
        }

        // Handle vuforia state changes.
        [PropertyChangedCallback("VuforiaState")]
        void OnVuforiaStateChanged()
        {
            // Only Tracking outside preview shows the view. In preview, Tracking leaves it
            // unchanged, and every other listed state hides it.
            switch (Context.VuforiaState)
            {
                case VuforiaState.Tracking:
                    if(!Context.IsPreview)
                        Show(); break;
                case VuforiaState.None:
                case VuforiaState.Initialized:
                case VuforiaState.Started:
                case VuforiaState.Idle:
                case VuforiaState.Tracked:
                case VuforiaState.Lost:
                    Hide(); break;
            }
        }

        // Handle focus mode changes.
        [PropertyChangedCallback("FocusMode")]
        void OnFocusModeChanged()
        {
            switch (Context.FocusMode)
            {
                case CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO:
                    Debug.LogWarning("Auto trigger focus mode enabled");
                    // A clear Image gives the view a graphic over its rect to receive taps. The
                    // image and the tap gesture are each added only if missing, so repeated mode
                    // changes do not subscribe a second handler. Nothing is removed if the mode
                    // later changes to continuous.
                    if (!GetComponent<Image>()) gameObject.AddComponent<Image>().color = Color.clear;
                    if (!GetComponent<TapGesture>()) gameObject.AddComponent<TapGesture>().Tapped += OnTapped;
                    break;
                case CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO:
                    Debug.Log("Continuous auto focus enabled");
                    break;
            }
        }

        // Triggle focus.
        void OnTapped(object sender, System.EventArgs eventArgs)
        {
            // Each tap sends one focus trigger.
            this.SendCommand(ApplicationCommand.TriggerFocus);
        }

        // Stop tracking.
        // Called by the corresponding button in the Inspector.
        public void StopTrack()
        {
            this.SendCommand(ApplicationCommand.StopTracking);
        }

        // Switch camera.
        // Called by the corresponding button in the Inspector.
        public void SwitchCamera()
        {
            this.SendCommand(ApplicationCommand.SwitchCamera);
        }
    }
}

using System.Collections;
using UnityEngine;
using Vuforia;

namespace Ixvalin.ComponentModel
{
    // The other half of LocalRecoViewModel: the scene's local dataset is ready once Vuforia has started; its image
    // targets then follow the configured persistence and the app waits at Home (Idle) for StartTracking. A camera
    // switch restarts the object tracker, and closing a target returns to Tracking, as RemoteRecoViewModel does for
    // downloaded targets.
    public sealed partial class LocalRecoViewModel
    {
        protected override void OnVuforiaStateChanged(VuforiaState state)
        {
            base.OnVuforiaStateChanged(state);
            // Runs once: only the first Started after which Initialized is set. Later states and
            // repeated Starts pass to the base only.
            if (state != VuforiaState.Started || Initialized)
            {
                return;
            }

            // Every local trackable in the scene takes this scene's persistence setting.
            foreach (var trackable in FindObjectsOfType<LocalTrackableViewModel>())
            {
                trackable.persistent = persistent;
            }
            Initialized = true;
            VuforiaState = VuforiaState.Idle;
        }

        protected override IEnumerator OnSwitchCamera()
        {
            // A camera switch before initialization leaves the tracker alone.
            if (!Initialized)
            {
                yield break;
            }

            var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            // Stop the tracker, wait for the frame to end and the camera to be active again, then
            // restart it.
            tracker.Stop();
            yield return new WaitForEndOfFrame();
            yield return new WaitUntil(CameraDevice.Instance.IsActive);
            tracker.Start();
        }

        // Local targets are never previewed (IsPreview is set by the remote mode only).
        protected override IEnumerator OnClose()
        {
            VuforiaState = VuforiaState.Tracking;
            yield break;
        }
    }
}

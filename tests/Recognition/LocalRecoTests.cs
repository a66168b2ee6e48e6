/*
 * Plays the main scene in Local mode and checks start-up, the scanning HUD, target events and
 * camera pause. EngineHost sets the cameras, pauses the app and runs frames; VuforiaHost puts a
 * named target in or out of view. Started adds the mode and waits for Vuforia to be idle with the
 * camera on; Heard, added after it, records target events in order. The frame counts after each
 * action give the app time to react before the asserts.
 */
using System.Collections.Generic;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Tests.Start;
using TouchScript;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using Xunit;

namespace Ixvalin.Tests.Recognition
{
    // Local mode through the player's main scene and its vuforia_local scene, with the host saying what the camera sees.
    public class LocalRecoTests : StartTest
    {
        /// <summary>
        /// Lists the Event of each target event it receives, in arrival order; the three attributes
        /// subscribe its one handler to all of them.
        /// </summary>
        public class Heard : ViewModel
        {
            public readonly List<object> Events = new List<object>();

            [EventCallback(ApplicationEvent.TargetTracked)]
            [EventCallback(ApplicationEvent.TargetDisposing)]
            [EventCallback(ApplicationEvent.TargetLost)]
            private void On(EventArgs e) { Events.Add(e.Event); }
        }

        private Root Started(params (string, object)[] config)
        {
            // The mode is appended after the caller's pairs, so every test started here runs
            // Local.
            var values = new List<(string, object)>(config) { ("vuforia.mode", "Local") };
            Root root = Play(values.ToArray());
            // Idle with an active camera is the point at which tracking can be commanded.
            RunUntil(() => root.Context.VuforiaState == VuforiaState.Idle && CameraDevice.Instance.IsActive());
            return root;
        }

        private static LocalTrackableViewModel Target(string name)
        {
            // A target's scene object is named "ImageTarget " plus its name, e.g. "ImageTarget A".
            return GameObject.Find("ImageTarget " + name).GetComponent<LocalTrackableViewModel>();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StartUpInitializesThenStartsVuforiaAndReachesHomeOrToastsCameraNotFound(bool camera)
        {
            // An empty camera list makes start-up find no camera, so the CameraNotFound toast is
            // awaited instead of Home.
            if (!camera) EngineHost.Cameras = new string[0];
            var root = Play(("vuforia.mode", "Local"), ("vuforia.applicensekey", "KEY-1"));
            var home = Object.FindObjectOfType<Home>();
            var toast = Object.FindObjectOfType<Toast>();
            RunUntil(() => camera ? home.IsVisible && CameraDevice.Instance.IsActive() : toast.IsVisible);

            if (camera)
            {
                // Exactly these two state logs, Initialized before Started, and no other.
                Assert.Equal(new[] { "Log: VuforiaState.Initialized", "Log: VuforiaState.Started" }, Log.FindAll(l => l.Contains("VuforiaState.")));
                Assert.Equal("KEY-1", VuforiaBehaviour.Instance.AppLicenseKey);
            }
            else
            {
                Assert.Equal("CameraNotFound", Field<Text>(toast, "_text").text);
                // Without a camera the vuforia_local scene is never loaded, so no VuforiaBehaviour
                // exists.
                Assert.False(SceneManager.GetSceneByName("vuforia_local").isLoaded);
                Assert.Null(VuforiaBehaviour.Instance);
            }
            Assert.Equal(camera, CameraDevice.Instance.IsActive());
            Assert.Equal(camera, TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive);
        }

        [Fact]
        public void ScanningHudShowsOnStartTapTriggersFocusSwitchFlipsTheCameraStopReturnsHome()
        {
            EngineHost.Cameras = new[] { "Back", "Front" };
            // Autofocus is off so that a tap on the HUD asks the camera for one focus trigger.
            Started(("vuforia.camera.autofocus", false));
            var home = Object.FindObjectOfType<Home>();
            var hud = Object.FindObjectOfType<TargetTracking>();
            RunUntil(() => home.IsVisible);
            // A swipe that starts and ends at the same point within 0.05 s acts as a tap on Home's
            // gesture area.
            TouchManager.Swipe(home.transform.Find("GestureArea").gameObject, new Vector2(540, 900), new Vector2(540, 900), 0.05f);
            EngineHost.RunFrames(30);
            Assert.True(hud.IsVisible);
            Assert.False(home.IsVisible);

            TouchManager.Swipe(hud.gameObject, new Vector2(540, 900), new Vector2(540, 900), 0.05f);
            EngineHost.RunFrames(10);
            Assert.Equal(1, CameraDevice.Instance.FocusTriggers);

            hud.transform.Find("Header/SwitchCamera").GetComponent<Button>().onClick.Invoke();
            var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            // Switching stops the tracker at once; three frames later the front camera runs and
            // the tracker is active again.
            Assert.False(tracker.IsActive);
            EngineHost.RunFrames(3);
            Assert.Equal(CameraDevice.CameraDirection.CAMERA_FRONT, CameraDevice.Instance.GetCameraDirection());
            Assert.True(CameraDevice.Instance.IsActive());
            Assert.True(tracker.IsActive);

            hud.transform.Find("Header/Stop").GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(30);
            Assert.False(hud.IsVisible);
            Assert.True(home.IsVisible);
        }

        [Fact]
        public void TargetInViewTracksOutOfViewIsDisposedBackToTrackingThenTheOtherTracks()
        {
            var root = Started();
            var heard = Add<Heard>();
            root.SendCommand(ApplicationCommand.StartTracking);
            EngineHost.RunFrames(2);
            Assert.Equal(VuforiaState.Tracking, root.Context.VuforiaState);

            foreach (string name in new[] { "A", "B" })
            {
                heard.Events.Clear();
                // For A, then B: in view makes the target its own current trackable and the state
                // Tracked; out of view sends TargetTracked then TargetDisposing and the state
                // returns to Tracking.
                VuforiaHost.InView(name);
                EngineHost.RunFrames(2);
                Assert.Same(Target(name), Target(name).CurrentTrackable);
                Assert.Equal(VuforiaState.Tracked, root.Context.VuforiaState);
                VuforiaHost.OutOfView(name);
                EngineHost.RunFrames(3);
                Assert.Equal(new object[] { ApplicationEvent.TargetTracked, ApplicationEvent.TargetDisposing }, heard.Events);
                Assert.Equal(VuforiaState.Tracking, root.Context.VuforiaState);
            }
        }

        [Fact]
        public void PersistentTargetOutOfViewIsLostAndStaysCurrent()
        {
            // With persistent targets, leaving the view sends TargetLost instead of
            // TargetDisposing, the state stays Lost and the target stays current.
            var root = Started(("vuforia.target.persistent", true));
            var heard = Add<Heard>();
            root.SendCommand(ApplicationCommand.StartTracking);
            VuforiaHost.InView("A");
            EngineHost.RunFrames(2);
            VuforiaHost.OutOfView("A");
            EngineHost.RunFrames(3);
            Assert.Equal(new object[] { ApplicationEvent.TargetTracked, ApplicationEvent.TargetLost }, heard.Events);
            Assert.Equal(VuforiaState.Lost, root.Context.VuforiaState);
            Assert.Same(Target("A"), Target("A").CurrentTrackable);
        }

        [Fact]
        public void CameraPausedByTheAppStaysOffWhenVuforiaResumesAfterAnApplicationPause()
        {
            var root = Started();
            root.SendCommand(ApplicationCommand.PauseCamera);
            EngineHost.RunFrames(2);
            Assert.False(CameraDevice.Instance.IsActive());
            // An application pause and resume is when Vuforia restarts the camera; the app's own
            // camera pause must hold through it until ResumeCamera.
            EngineHost.Pause(true);
            EngineHost.Pause(false);
            Assert.False(CameraDevice.Instance.IsActive());
            root.SendCommand(ApplicationCommand.ResumeCamera);
            EngineHost.RunFrames(2);
            Assert.True(CameraDevice.Instance.IsActive());
        }
    }
}

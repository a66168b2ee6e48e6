/*
 * Runs start-up once per case while Errors records every raised application error. A missing
 * camera or an unreachable server must raise exactly one error and leave the mode None, the state
 * Loading, main active and the splash opaque and blocking. Otherwise the configured mode's scene
 * becomes loaded and active, and the splash fades out.
 */
using System.Collections.Generic;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Ixvalin.Tests.Start
{
    public class StartUpTests : StartTest
    {
        public class Errors : ViewModel
        {
            public readonly List<ApplicationError> Raised = new List<ApplicationError>();

            [EventCallback(ApplicationEvent.ApplicationErrorRaised)]
            private void OnError(ErrorContext context) { Raised.Add(context.Error); }
        }

        [Theory]
        [InlineData(false, true, "Cloud", ApplicationError.CameraNotFound, null)]
        [InlineData(true, false, "Cloud", ApplicationError.NetworkUnavailable, null)]
        [InlineData(true, true, "Cloud", null, "vuforia_cloud")]
        [InlineData(true, true, "Remote", null, "vuforia_remote")]
        public void StartUpLoadsTheModesSceneOrRaisesOneError(bool camera, bool server, string mode, ApplicationError? error, string scene)
        {
            // An empty camera list makes the device look as if it has no camera.
            if (!camera) EngineHost.Cameras = new string[0];
            if (!server) Server.Stop();
            var errors = Add<Errors>();
            var root = Play(("vuforia.mode", mode), ("vuforia.remote.host", Server.BaseUrl + "remote/map.json"));
            var splash = Field<CanvasGroup>(root, "_splash");

            // Waits for either outcome, then runs 120 more frames so that a second error or a late
            // splash change would still show.
            RunUntil(() => errors.Raised.Count > 0 || root.Context.ApplicationState == ApplicationState.Loaded);
            EngineHost.RunFrames(120);

            Assert.Equal(error == null ? new ApplicationError[0] : new[] { error.Value }, errors.Raised);
            Assert.Equal(error == null ? mode : "None", root.Context.VuforiaMode.ToString());
            Assert.Equal(scene != null ? ApplicationState.Loaded : ApplicationState.Loading, root.Context.ApplicationState);
            Assert.Equal(scene ?? "main", SceneManager.GetActiveScene().name);
            // In the error cases the cloud scene's name is checked to prove that no mode scene was
            // loaded.
            Assert.Equal(scene != null, SceneManager.GetSceneByName(scene ?? "vuforia_cloud").isLoaded);
            Assert.Equal(scene != null ? 0f : 1f, splash.alpha);
            Assert.Equal(scene == null, splash.blocksRaycasts);
        }
    }
}

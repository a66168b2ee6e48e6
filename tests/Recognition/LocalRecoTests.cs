using System.Collections.Generic;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Tests.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;
using Xunit;

namespace Ixvalin.Tests.Recognition
{
    // Local mode through the player's main scene and its vuforia_local scene, with the host saying what the camera sees.
    public class LocalRecoTests : StartTest
    {
        public class Heard : ViewModel
        {
            public readonly List<object> Events = new List<object>();

            [EventCallback(ApplicationEvent.TargetTracked)]
            [EventCallback(ApplicationEvent.TargetDisposing)]
            private void On(EventArgs e) { Events.Add(e.Event); }
        }

        public LocalRecoTests()
        {
            VuforiaHost.Reset();
        }

        private Root Started(params (string, object)[] config)
        {
            var values = new List<(string, object)>(config) { ("vuforia.mode", "Local") };
            Root root = Play(values.ToArray());
            RunUntil(() => root.Context.VuforiaState == VuforiaState.Started);
            return root;
        }

        private static LocalTrackableViewModel Target(string name)
        {
            return GameObject.Find("ImageTarget " + name).GetComponent<LocalTrackableViewModel>();
        }

        [Fact]
        public void TargetInViewTracksOutOfViewIsDisposedBackToTrackingThenTheOtherTracks()
        {
            var root = Started();
            var heard = Add<Heard>();
            var home = Object.FindObjectOfType<Home>();
            home.SendCommand(ApplicationCommand.StartTracking);
            EngineHost.RunFrames(2);
            Assert.Equal(VuforiaState.Tracking, root.Context.VuforiaState);

            foreach (string name in new[] { "A", "B" })
            {
                heard.Events.Clear();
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
    }
}

/*
 * Checks that Root hides its background image and fades its dock to zero while tracking, and
 * brings both back once the state is idle and the transition delay has passed.
 */
using Ixvalin.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvalin.Tests.Start
{
    public class RootTests : StartTest
    {
        // Stands for the recognition view models that set the shared VuforiaState.
        public class Recognition : VuforiaViewModel
        {
            public void Set(VuforiaState state) { VuforiaState = state; }
        }

        [Fact]
        public void TrackingHidesBackgroundAndDockIdleShowsThemAfterTheDelay()
        {
            var root = Play();
            var recognition = Add<Recognition>();
            var background = Field<Image>(root, "_background");
            var dock = Field<CanvasGroup>(root, "_dock");
            RunStartUp(root);

            recognition.Set(VuforiaState.Tracking);
            EngineHost.RunFrames(2);
            Assert.False(background.enabled);
            Assert.Equal(0f, dock.alpha);

            recognition.Set(VuforiaState.Idle);
            EngineHost.RunFrames(10); // interface.homeview.transition.in.duration: 0.3 s
            // Ten frames into the idle transition the background is still off; twelve more frames
            // take it past the delay, and the background and dock return.
            Assert.False(background.enabled);
            EngineHost.RunFrames(12);
            Assert.True(background.enabled);
            Assert.Equal(1f, dock.alpha);
        }
    }
}

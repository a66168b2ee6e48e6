/*
 * Checks Root's panel transitions: fading out and back in through Hide and Toggle, and four slide
 * moves that each end with alpha, raycast blocking and one edge matching the panel's visibility. A
 * second test checks that SlideShow shifts its three images one width at a time.
 */
using System;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests.Start
{
    public class UIViewTests : StartTest
    {
        [Fact]
        public void PanelsFadeAndSlideInTheConfiguredDuration()
        {
            var root = Play();
            var group = root.GetComponent<CanvasGroup>();
            var parent = new Vector3[4];
            ((RectTransform)root.transform.parent).GetWorldCorners(parent);
            Func<int, float> edge = corner =>
            {
                var corners = new Vector3[4];
                ((RectTransform)root.transform).GetWorldCorners(corners);
                return corners[corner].x;
            };
            RunStartUp(root);

            root.Hide(); // interface.transition.in/out.duration: 0.25 s
            EngineHost.RunFrames(8);
            Assert.InRange(group.alpha, 0.01f, 0.99f);
            EngineHost.RunFrames(8);
            Assert.Equal((0f, false), (group.alpha, group.blocksRaycasts));
            root.Toggle();
            // Toggle turns raycast blocking on before any frame runs; only the alpha waits for the
            // fade.
            Assert.True(group.blocksRaycasts);
            EngineHost.RunFrames(16);
            Assert.Equal(1f, group.alpha);

            // corners 0 and 3: left and right edges; each move ends with the named alignment on the parent.
            foreach (var (move, visible, corner, on) in new (Action, bool, int, int)[]
                { (root.LeftOut, false, 3, 0), (root.RightIn, true, 0, 0), (root.RightOut, false, 0, 3), (root.LeftIn, true, 0, 0) })
            {
                move();
                EngineHost.RunFrames(16);
                Assert.Equal((visible ? 1f : 0f, visible), (group.alpha, group.blocksRaycasts));
                // For example, LeftOut ends with the panel's right edge on the parent's left edge,
                // fully off to the left, and RightOut ends with its left edge on the parent's
                // right edge.
                Assert.Equal(parent[on].x, edge(corner), 3);
            }
        }

        [Fact]
        public void SlideShowSlidesRightFromItsFirstLayoutAndLeftAgainMidTransition()
        {
            RunStartUp(Play(("interface.homeview.slideshow.auto.enabled", false)));
            var slides = UnityEngine.Object.FindObjectOfType<Ixvalin.ComponentModel.View.SlideShow>();
            Func<float[]> xs = () => Array.ConvertAll(Field<RectTransform[]>(slides, "_images"), p => Mathf.Round(p.localPosition.x)); // width 100

            slides.SlideRight();
            EngineHost.RunFrames(20);
            Assert.Equal(new[] { 150f, -50f, 50f }, xs());
            slides.SlideLeft();
            EngineHost.RunFrames(3);
            slides.SlideLeft();
            EngineHost.RunFrames(20);
            // From 150, -50, 50, one step left gives 50, 150, -50 and a second gives -50, 50, 150,
            // so the SlideLeft issued three frames into the first one is not lost.
            Assert.Equal(new[] { -50f, 50f, 150f }, xs());
        }
    }
}

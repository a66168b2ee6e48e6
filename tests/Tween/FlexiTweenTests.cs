/*
 * Drives the FlexiTween API from code with a fixed frame step and checks values at chosen frame
 * counts. The first test starts several tweens on one host. It combines them with * so they run
 * together and with + so they run one after the other. It also uses loop, delay, counter and
 * inversion options, and samples everything after one, four, eight and twelve frames. The second
 * test records path tweener callbacks in both directions, restarts a shadow tween after Reset, and
 * evaluates a Bézier curve at its end.
 */
using System.Collections.Generic;
using IxbeNix.Tween;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvalin.Tests
{
    public class FlexiTweenTests : EngineTest
    {
        public class Host : MonoBehaviour { }

        /// <summary>
        /// One frame is an eighth of a second, so four frames reach half of a one-second tween and
        /// the end of a half-second one.
        /// </summary>
        const float Dt = 0.125f;

        /// <summary>
        /// A tolerance of 0.001 either way absorbs float error from easing and quaternion math.
        /// Exact asserts are kept where a tween ends on its target.
        /// </summary>
        static void Near(float expected, float actual) { Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f); }

        [Fact]
        public void CodeDrivenTweensReachTheirTargetsOnTheLoop()
        {
            var host = Add<Host>();
            var t = new GameObject("moved").transform;
            var parent = new GameObject("parent", typeof(RectTransform)).GetComponent<RectTransform>();
            parent.sizeDelta = new Vector2(400, 300);
            var panel = new GameObject("panel", typeof(CanvasGroup), typeof(Image)).GetComponent<RectTransform>();
            panel.SetParent(parent, false);
            panel.sizeDelta = new Vector2(100, 50);
            var group = panel.GetComponent<CanvasGroup>();
            var image = panel.GetComponent<Image>();
            var values = new List<float>();
            int calls = 0, ended = 0;

            ((FlexiTween.TweenPositionTo(t, new Vector3(1, 2, 3)).SetDuration(1).SetEase(EasingCurve.EaseType.EaseOutQuint)
              * FlexiTween.TweenScaleTo(t, Vector3.one * 2).SetDuration(1))
             + FlexiTween.TweenRotationTo(t, Quaternion.Euler(0, 90, 0)).SetDuration(0.5f)).StartWith(host);
            (FlexiTween.TweenAlignmentTo(panel, FlexiTween.HorizontalAlignment.RightOnLeft).SetDuration(0.5f)
             * FlexiTween.TweenAlignmentTo(panel, FlexiTween.VerticalAlignment.TopOnBottom).SetDuration(0.5f)).StartWith(host);
            FlexiTween.TweenAlphaTo(group, 0).SetDuration(0.5f).SetLoop(FlexiTween.LoopType.BounceBack).AddEnd(_ => ended++).StartWith(host);
            FlexiTween.TweenColor(image, Color.white, Color.red).SetDuration(0.5f).SetLoop(FlexiTween.LoopType.PingPong).StartWith(host);
            FlexiTween.TweenEase(values.Add).SetDuration(0.25f).SetLoop(FlexiTween.LoopType.Loop).SetInversed(true).StartWith(host);
            FlexiTween.Run(dt => calls++).SetFrameTick(1).SetCallCounter(1).SetDelay(0.25f).StartWith(host);

            // After one frame only 0.125 s have passed, which is inside the 0.25 s delay, so the
            // Run callback must not have fired yet.
            EngineHost.Frame(Dt);
            Assert.Equal(0, calls);
            // Four frames in total give t = 0.5. EaseOutQuint has then covered 1 - 0.5^5 = 0.96875
            // of the way to x = 1, and the linear scale is halfway from 1 to 2. The half-second
            // alpha, color and alignment tweens have just ended.
            EngineHost.RunFrames(3, Dt);
            Near(1 - Mathf.Pow(0.5f, 5), t.position.x); // EaseOutQuint at half time
            Near(1.5f, t.localScale.x); // linear
            Assert.Equal(0f, group.alpha);
            Assert.Equal(Color.red, image.color);
            // The 400 × 300 parent spans x -200..200 and y -150..150. For the 100 × 50 panel, a
            // right edge at -200 puts the center at -250, and a top edge at -150 puts it at -175.
            Near(-250, panel.position.x); // right edge on the parent's left edge
            Near(-175, panel.position.y); // top edge on the parent's bottom edge
            // The delay has passed, and the call counter of 1 allows a single tick.
            Assert.Equal(1, calls);

            // At t = 1 the parallel pair has just finished, so the rotation appended with + has
            // not turned yet. BounceBack has brought alpha back to 1 and ended once, and PingPong
            // has returned the color to white.
            EngineHost.RunFrames(4, Dt);
            Near(0, Quaternion.Angle(Quaternion.identity, t.rotation));
            Assert.Equal(1f, group.alpha);
            Assert.Equal(1, ended);
            Assert.Equal(Color.white, image.color);

            // At t = 1.5 the rotation has run its half second. PingPong keeps cycling, so the
            // color is back at red, while the BounceBack tween stays ended and the counted Run
            // stays at one call.
            EngineHost.RunFrames(4, Dt);
            Assert.Equal(new Vector3(1, 2, 3), t.position);
            Assert.Equal(Vector3.one * 2, t.localScale);
            Near(0, Quaternion.Angle(Quaternion.Euler(0, 90, 0), t.rotation));
            Assert.Equal(Color.red, image.color);
            Assert.Equal(1, calls);
            // An inversed Loop runs each quarter-second cycle from 1 down to 0 and restarts at 1
            // instead of reversing, so the first seven samples repeat 1, 0.5, 0.
            Assert.Equal(new[] { 1f, 0.5f, 0f, 1f, 0.5f, 0f, 1f }, values.GetRange(0, 7));
            Assert.Equal(1, ended);
        }

        [Fact]
        public void PathsCurvesAndShadowsReplayAndEndRight()
        {
            var host = Add<Host>();
            string Step(int from, int to, float value) => from + ">" + to + " " + value;
            var forward = new List<string>();
            var back = new List<string>();
            // A PathTweener over 8 segments reports the current segment's from and to indices and
            // the position inside that segment. At start, half time and end this gives 0>1 at 0,
            // 4>5 at 0 and 7>8 at 1.
            new FlexiTween.PathTweener(8).AddUpdate((_, from, to, v) => forward.Add(Step(from, to, v))).SetDuration(0.25f).StartWith(host);
            // Inversed with BounceBack, the tween first walks the same samples from the end back
            // to the start. It then returns with from and to swapped and the inner value flipped.
            new FlexiTween.PathTweener(8).AddUpdate((_, from, to, v) => back.Add(Step(from, to, v))).SetDuration(0.25f)
                .SetInversed(true).SetLoop(FlexiTween.LoopType.BounceBack).StartWith(host);
            var material = new GameObject("m", typeof(MeshRenderer)).GetComponent<MeshRenderer>().material;
            FlexiTween.TweenIntPath(material, "_Steps", new[] { 0, 4, 8 }).SetDuration(0.25f).StartWith(host);
            var rt = new GameObject("button", typeof(RectTransform)).GetComponent<RectTransform>();
            var shadow = FlexiTween.TweenShadow(rt).SetDuration(0.25f);
            shadow.StartWith(host);
            // Five frames, 0.625 s, outlast every quarter-second tween here, so each has ended
            // before the shadow is reset and started again.
            EngineHost.RunFrames(5, Dt);
            shadow.Reset();
            shadow.StartWith(host); // again, after the first ripple is gone
            EngineHost.Frame(Dt);

            Assert.Equal(new[] { "0>1 0", "4>5 0", "7>8 1" }, forward);
            Assert.Equal(new[] { "7>8 1", "4>5 0", "0>1 0", "1>0 1", "5>4 1", "8>7 0" }, back);
            Assert.Equal(8, material.GetInt("_Steps"));
            // One frame after the restart, the shadow tween has added a RawImage child again.
            Assert.NotNull(rt.GetComponentInChildren<RawImage>());
            // At t = 1 the curve returns its second argument, (1, 0, 0), so that argument is the
            // curve's end point.
            Assert.Equal(new Vector3(1, 0, 0), new FlexiTween.BezierCurve(Vector3.zero, new Vector3(1, 0, 0), Vector3.up, Vector3.up * 2).Evaluate(1));
        }
    }
}

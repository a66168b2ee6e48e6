/*
 * Exercises the Ixvalin.Tween library in three ways. Code-built Tweener chains are composed with
 * Append, Meanwhile and Parallel and run on a host component. UI tween components are added to
 * inactive GameObjects, configured through Make and Set with name and value pairs, and started by
 * activation through their autoTween setting. Pointer samples are driven by calling their
 * event-system handlers directly with bare PointerEventData. Each test then advances the engine a
 * set number of frames and checks the state of every target.
 */
#pragma warning disable 612 // the Ixvalin.Tween library is [Obsolete] throughout
using System;
using System.Collections.Generic;
using System.Reflection;
using Ixvalin.Tween;
using Ixvalin.Tween.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using EaseType = IxbeNix.Tween.EasingCurve.EaseType;

namespace Ixvalin.Tests
{
    public class IxvalinTweenTests : TweenTest
    {
        public class Host : MonoBehaviour { }

        [Fact]
        public void TweenerRunsComposesAndMovesTransforms()
        {
            var host = Add<Host>();
            var a = new GameObject("a").transform;
            var b = new GameObject("b").transform;
            var log = new List<string>();
            var values = new List<float>();

            // The appended action reads x when it runs. The logged "moved 2" therefore shows it
            // ran after the position tween had reached x = 2, and the scale tween follows it.
            Tweener.TweenPositionTo(a, new Vector3(2, 0, 0), 1, EaseType.Linear)
                .Append(() => log.Add("moved " + a.position.x))
                .Append(Tweener.TweenLocalScaleTo(a, Vector3.one * 3, 0.5f, EaseType.Linear))
                .RunOn(host);
            // With EaseInQuad the callback receives t², so the midpoint sample is 0.5² = 0.25.
            Tweener.Run(values.Add, 0.5f, EaseType.EaseInQuad, 0.25f)
                .Meanwhile(() => log.Add("meanwhile"))
                .RunOn(host);
            // Parallel runs the rotation and the additive move over the same half second, so b
            // ends both turned 90° about y and moved up by 1 from the origin.
            Tweener.TweenRotationTo(b, Quaternion.Euler(0, 90, 0), 0.5f, EaseType.Linear)
                .Parallel(Tweener.TweenLocalPositionAdd(b, new Vector3(0, 1, 0), 0.5f, EaseType.Linear))
                .RunOn(host);
            // Host declares nothing, so YieldAndRun comes from an extension method on the
            // component. It logs once its 0.5 s wait has passed.
            host.YieldAndRun(0.5f, () => log.Add("yield"));

            EngineHost.RunFrames(8, Dt);

            Assert.Equal(new Vector3(2, 0, 0), a.position);
            Assert.Equal(Vector3.one * 3, a.localScale);
            Assert.Contains("moved 2", log);
            Assert.Contains("yield", log);
            Assert.Contains("meanwhile", log);
            Assert.Equal(new[] { 0f, 0.25f, 1f }, values); // EaseInQuad at 0, 1/2, then the end
            Near(90, b.eulerAngles.y);
            Near(new Vector3(0, 1, 0), b.position);
        }

        [Fact]
        public void EdgeAlignmentsDockOnEveryEdge()
        {
            var host = Add<Host>();
            // The dock is a new GameObject at the world origin, so world positions read directly
            // as dock coordinates.
            var dock = new GameObject("dock", typeof(RectTransform)).GetComponent<RectTransform>();
            dock.sizeDelta = new Vector2(400, 300);
            var rt = new GameObject("panel", typeof(RectTransform)).GetComponent<RectTransform>();
            rt.SetParent(dock, false);
            rt.sizeDelta = new Vector2(100, 50);
            // dock x -200..200, y -150..150; panel at (10, 20), half size (50, 25)
            var expected = new Dictionary<EdgeAlignment, Vector2>
            {
                { EdgeAlignment.CenterOnCenter, new Vector2(10, 20) }, { EdgeAlignment.CenterOnTop, new Vector2(10, 150) },
                { EdgeAlignment.CenterOnBottom, new Vector2(10, -150) }, { EdgeAlignment.CenterOnLeft, new Vector2(-200, 20) },
                { EdgeAlignment.CenterOnRight, new Vector2(200, 20) }, { EdgeAlignment.TopOnCenter, new Vector2(10, -5) },
                { EdgeAlignment.TopOnTop, new Vector2(10, 125) }, { EdgeAlignment.TopOnBottom, new Vector2(10, -175) },
                { EdgeAlignment.BottomOnCenter, new Vector2(10, 45) }, { EdgeAlignment.BottomOnTop, new Vector2(10, 175) },
                { EdgeAlignment.BottomOnBottom, new Vector2(10, -125) }, { EdgeAlignment.LeftOnCenter, new Vector2(60, 20) },
                { EdgeAlignment.LeftOnLeft, new Vector2(-150, 20) }, { EdgeAlignment.LeftOnRight, new Vector2(250, 20) },
                { EdgeAlignment.RightOnCenter, new Vector2(-40, 20) }, { EdgeAlignment.RightOnLeft, new Vector2(-250, 20) },
                { EdgeAlignment.RightOnRight, new Vector2(150, 20) }
            };
            // Seventeen entries pin one case for each alignment listed.
            Assert.Equal(17, expected.Count);
            // An edge "On Center" lines up with the panel's own start position, not the dock's
            // center. TopOnCenter puts the top edge at y 20, so the center lands at 20 - 25 = -5.
            // An edge on a dock edge uses the dock bounds: TopOnTop gives 150 - 25 = 125, and
            // RightOnLeft gives -200 - 50 = -250. The axis an alignment does not name stays at its
            // start value.
            foreach (KeyValuePair<EdgeAlignment, Vector2> edge in expected)
            {
                // Each case resets the start position. The previous case left the panel docked
                // elsewhere, and the On Center expectations depend on starting at (10, 20).
                rt.anchoredPosition = new Vector2(10, 20);
                rt.TweenEdgeTo(edge.Key, 0, 0.5f, EaseType.EaseOutQuint).RunOn(host);
                EngineHost.RunFrames(2, Dt);
                Near(edge.Value, rt.position);
            }
        }

        [Fact]
        public void UITweenComponentsReachTheirTargets()
        {
            // Components added to an inactive GameObject get no Awake, OnEnable or Start yet.
            // Their autoTween triggers therefore fire only at the activation below, after every
            // field has been set.
            var go = Inactive("ui", typeof(Image));
            var rt = go.GetComponent<RectTransform>();
            var image = go.GetComponent<Image>();
            var sprites = new[] { new Sprite(), new Sprite(), new Sprite() };
            // With blockInvisible set, reaching alpha 0 also clears blocksRaycasts on the
            // CanvasGroup, as checked below.
            Make<UITweenAlpha>(go, "target", rt, "from", 1f, "to", 0f, "blockInvisible", true, "autoTween", AutoTween.Start);
            Make<UITweenColor>(go, "target", image, "from", Color.white, "to", Color.red, "autoTween", AutoTween.Start);
            Make<UITweenPosition>(go, "target", rt, "from", Vector3.zero, "to", new Vector3(5, 0, 0), "autoTween", AutoTween.Start);
            Make<UITweenRotationTo>(go, "target", rt, "to", new Vector3(0, 0, 90), "autoTween", AutoTween.Start);
            // A path tween ends on its last point, so the scale goes 1 → 3 → 2 and settles at 2,
            // not at the largest value.
            Make<UITweenScalePath>(go, "target", rt, "path", new[] { Vector3.one, Vector3.one * 3, Vector3.one * 2 }, "autoTween", AutoTween.Start);
            Make<UITweenSprites>(go, "target", image, "sprites", sprites, "autoTween", AutoTween.Start);
            var dock = new GameObject("dock", typeof(RectTransform)).GetComponent<RectTransform>();
            dock.sizeDelta = new Vector2(400, 300);
            var panel = Inactive("panel", typeof(RectTransform)).GetComponent<RectTransform>();
            panel.SetParent(dock, false);
            // The panel keeps the default 100 × 100 RectTransform size, so its half width is 50.
            // The backward run ends with the right edge on the dock's left edge at -200, which
            // puts the center at -250.
            Make<UITweenEdge>(panel.gameObject, "target", panel, "dock", dock, "from", EdgeAlignment.RightOnLeft,
                "to", EdgeAlignment.LeftOnLeft, "backward", true, "autoTween", AutoTween.OnEnable);
            // Activation fires the OnEnable trigger at once and the Start triggers before the
            // first frame's update.
            go.SetActive(true);
            panel.gameObject.SetActive(true);

            EngineHost.RunFrames(6, Dt);

            var group = go.GetComponent<CanvasGroup>(); // added by UITweenAlpha
            Assert.Equal(0f, group.alpha);
            Assert.False(group.blocksRaycasts);
            Assert.Equal(Color.red, image.color);
            Near(new Vector3(5, 0, 0), rt.localPosition);
            Near(90, rt.localEulerAngles.z);
            Near(Vector3.one * 2, rt.localScale);
            Assert.Same(sprites[2], image.sprite);
            Near(-250, panel.position.x); // backward: ends at "from", right edge on the dock's left edge
        }

        [Fact]
        public void UITweenAddToAndPathVariantsReachTheirTargets()
        {
            var objects = new List<GameObject>();
            var checks = new List<Action>();
            // Case builds one inactive object named after the component type, adds T with
            // autoTween set to Start, then applies that case's fields. The check is stored rather
            // than run, so that every case can be activated together and advanced by the same
            // frames.
            void Case<T>(Func<RectTransform, Image, object[]> fields, Action<RectTransform, Image> check) where T : TweenBase
            {
                var go = Inactive(typeof(T).Name, typeof(Image));
                var rt = (RectTransform)go.transform;
                var image = go.GetComponent<Image>();
                // The field factory runs after Make and before activation, so a case can reparent
                // its object first, as the edge case does.
                Set(Make<T>(go, "autoTween", AutoTween.Start), fields(rt, image));
                objects.Add(go);
                checks.Add(() => check(rt, image));
            }
            // Additive variants add to the current value. Alpha gives 1 + (-0.75) = 0.25, white
            // plus (-1, 0, 0, 0) gives (0, 1, 1, 1), and scale gives 1 + 1 = 2.
            Case<UITweenAlphaAdd>((r, i) => new object[] { "target", r, "add", -0.75f }, (r, i) => Near(0.25f, r.GetComponent<CanvasGroup>().alpha));
            Case<UITweenAlphaTo>((r, i) => new object[] { "target", r, "to", 0.5f }, (r, i) => Near(0.5f, r.GetComponent<CanvasGroup>().alpha));
            Case<UITweenColorAdd>((r, i) => new object[] { "target", i, "add", new Color(-1, 0, 0, 0) }, (r, i) => Assert.Equal(new Color(0, 1, 1, 1), i.color));
            Case<UITweenColorPath>((r, i) => new object[] { "target", i, "path", new[] { Color.white, Color.red, Color.black } }, (r, i) => Assert.Equal(Color.black, i.color));
            Case<UITweenColorTo>((r, i) => new object[] { "target", i, "to", Color.red }, (r, i) => Assert.Equal(Color.red, i.color));
            Case<UITweenPositionAdd>((r, i) => new object[] { "target", r, "add", new Vector3(1, 2, 0) }, (r, i) => Near(new Vector3(1, 2, 0), r.localPosition));
            // Path variants finish on the last point of their path, here Vector3.up, 60° and
            // black, not on the furthest or largest entry.
            Case<UITweenPositionPath>((r, i) => new object[] { "target", r, "path", new[] { Vector3.zero, Vector3.right, Vector3.up } }, (r, i) => Near(Vector3.up, r.localPosition));
            Case<UITweenPositionTo>((r, i) => new object[] { "target", r, "to", new Vector3(3, 0, 0) }, (r, i) => Near(new Vector3(3, 0, 0), r.localPosition));
            Case<UITweenRotation>((r, i) => new object[] { "target", r, "from", Vector3.zero, "to", new Vector3(0, 0, 45) }, (r, i) => Near(45, r.localEulerAngles.z));
            Case<UITweenRotationAdd>((r, i) => new object[] { "target", r, "add", new Vector3(0, 0, 30) }, (r, i) => Near(30, r.localEulerAngles.z));
            Case<UITweenRotationPath>((r, i) => new object[] { "target", r, "path", new[] { Vector3.zero, new Vector3(0, 0, 90), new Vector3(0, 0, 60) } }, (r, i) => Near(60, r.localEulerAngles.z));
            Case<UITweenScale>((r, i) => new object[] { "target", r, "from", Vector3.one, "to", Vector3.one * 2 }, (r, i) => Near(Vector3.one * 2, r.localScale));
            Case<UITweenScaleAdd>((r, i) => new object[] { "target", r, "add", Vector3.one }, (r, i) => Near(Vector3.one * 2, r.localScale));
            Case<UITweenScaleTo>((r, i) => new object[] { "target", r, "to", Vector3.one * 3 }, (r, i) => Near(Vector3.one * 3, r.localScale));
            var dock = new GameObject("dock", typeof(RectTransform)).GetComponent<RectTransform>();
            dock.sizeDelta = new Vector2(400, 300);
            // The object sits in the 400 × 300 dock with the default 100 × 100 size. TopOnTop
            // therefore gives y = 150 - 50 = 100, while x stays at its start value 0.
            Case<UITweenEdgeTo>((r, i) => { r.SetParent(dock, false); return new object[] { "target", r, "dock", dock, "to", EdgeAlignment.TopOnTop }; },
                (r, i) => Near(new Vector3(0, 100, 0), r.position));
            // All cases become active at once, so their Start triggers fire in the same frame.
            objects.ForEach(go => go.SetActive(true));

            EngineHost.RunFrames(6, Dt);

            checks.ForEach(check => check());
        }
    
        // the sample's protected nested State, filled as the inspector would
        static object State(Type owner, params object[] fields)
        {
            // State is a non-public nested type, so it is found with BindingFlags.NonPublic and
            // built by Activator.CreateInstance, which needs a parameterless constructor. If owner
            // has no such type, GetNestedType returns null and CreateInstance throws. The named
            // fields are then written by Set, whose result is returned.
            return Set(Activator.CreateInstance(owner.GetNestedType("State", BindingFlags.NonPublic)), fields);
        }

        [Fact]
        public void PointerSamplesTurnBackFromWhereTheyAre()
        {
            var pointer = new PointerEventData();
            var hover = Inactive("hover", typeof(Image));
            // UITweenScaleByPointer gets a one-second hover state and UITweenState a half-second
            // one. After the same single frame, the two have covered different shares of the way
            // to scale 2.
            var byPointer = Make<UITweenScaleByPointer>(hover, "target", hover.transform,
                "hoverState", State(typeof(UITweenScaleByPointer), "scale", Vector3.one * 2, "duration", 1f));
            var button = Inactive("button", typeof(Image));
            var state = Make<UITweenState>(button, "target", button.transform, "tweenScale", true, "duration", 0.5f,
                "hover", State(typeof(UITweenState), "scale", Vector3.one * 2));
            hover.SetActive(true);
            button.SetActive(true);
            EngineHost.Frame(Dt); // Start

            ((IPointerEnterHandler)byPointer).OnPointerEnter(pointer);
            state.OnPointerEnter(pointer);
            EngineHost.Frame(Dt); // a quarter and a half of the way
            ((IPointerExitHandler)byPointer).OnPointerExit(pointer);
            state.OnPointerExit(pointer);
            // Exit arrives while both are still on the way toward 2. The expected scales after one
            // more frame are still above 1, so each return tween starts from the current scale
            // rather than snapping back to 1.
            EngineHost.Frame(Dt);
            Near(Vector3.one * 1.1875f, hover.transform.localScale);
            Near(Vector3.one * 1.25f, button.transform.localScale);
        }

        [Fact]
        public void MeanwhileAndParallelRunBothAtFullSpeed()
        {
            var host = Add<Host>();
            var values = new[] { new List<float>(), new List<float>(), new List<float>(), new List<float>() };
            // Meanwhile and Parallel each attach a second Run of the same length. All four lists
            // must hold the same samples, so the added tween neither waits for the first nor slows
            // it.
            Tweener.Run(values[0].Add, 0.5f, EaseType.Linear).Meanwhile(Tweener.Run(values[1].Add, 0.5f, EaseType.Linear)).RunOn(host);
            Tweener.Run(values[2].Add, 0.5f, EaseType.Linear).Parallel(Tweener.Run(values[3].Add, 0.5f, EaseType.Linear)).RunOn(host);
            EngineHost.RunFrames(2, Dt);
            foreach (List<float> list in values)
                Assert.Equal(new[] { 0f, 0.5f, 1f }, list);
        }

        [Fact]
        public void PointerSamplesFollowThePointer()
        {
            var pointer = new PointerEventData();
            var press = Inactive("press", typeof(Image));
            // These two components are added without any fields set, so they run on their
            // defaults.
            var byClick = press.AddComponent<UITweenScaleByClick>();
            var hover = Inactive("hover", typeof(Image));
            var byPointer = hover.AddComponent<UITweenScaleByPointer>();
            typeof(UITweenScaleByPointer).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(byPointer, null); // as the editor does
            var button = Inactive("button", typeof(Image));
            var state = Make<UITweenState>(button, "target", button.transform, "tweenScale", true, "tweenColor", true,
                "hover", State(typeof(UITweenState), "scale", Vector3.one * 2, "color", Color.red),
                "down", State(typeof(UITweenState), "scale", Vector3.one * 0.5f, "color", Color.black));
            var area = Inactive("area", typeof(Image));
            ((RectTransform)area.transform).sizeDelta = new Vector2(400, 400);
            // The knob has a RectTransform but no parent, so its localPosition compares directly
            // with the click position.
            var knob = new GameObject("knob", typeof(RectTransform)).transform;
            var byTap = Make<UITweenPositionByClick>(area, "target", knob, "duration", 0.5f);
            var slider = Inactive("slider", typeof(Image));
            // The slider is its own bounds, with a range from x -100 to 100.
            var byDrag = Make<UITweenPositionByDrag>(slider, "target", slider.transform, "bounds", slider.transform,
                "min", new Vector3(-100, 0, 0), "max", new Vector3(100, 0, 0), "duration", 0.5f);
            foreach (var go in new[] { press, hover, button, area, slider })
                go.SetActive(true);
            EngineHost.Frame(Dt); // Start

            byClick.OnPointerDown(pointer);
            ((IPointerEnterHandler)byPointer).OnPointerEnter(pointer);
            ((IPointerEnterHandler)state).OnPointerEnter(pointer);
            byTap.OnPointerClick(new PointerEventData { position = new Vector2(50, 30) });
            ((IDragHandler)byDrag).OnDrag(new PointerEventData { delta = new Vector2(20, 0) });
            // The drag moves the slider by the pointer delta at once, before any frame runs. The
            // end of the drag then tweens it to a bound.
            Near(20, slider.transform.localPosition.x);
            ((IEndDragHandler)byDrag).OnEndDrag(pointer);
            EngineHost.RunFrames(3, Dt);
            // ScaleByClick shrinks x and y to 0.95 while pressed and leaves z at 1.
            // ScaleByPointer's defaults from Reset give a hover scale of 1.05, and UITweenState
            // reaches its hover scale and red.
            Near(new Vector3(0.95f, 0.95f, 1), press.transform.localScale);
            Near(Vector3.one * 1.05f, hover.transform.localScale);
            Near(Vector3.one * 2, button.transform.localScale);
            Assert.Equal(Color.red, button.GetComponent<Image>().color);
            Near(new Vector3(50, 30, 0), knob.localPosition);
            Near(100, slider.transform.localPosition.x); // snapped to max

            byClick.OnPointerUp(pointer);
            ((IPointerDownHandler)byPointer).OnPointerDown(pointer);
            ((IPointerDownHandler)state).OnPointerDown(pointer);
            ((IDragHandler)byDrag).OnDrag(new PointerEventData { delta = new Vector2(-30, 0) });
            ((IEndDragHandler)byDrag).OnEndDrag(pointer);
            // From 100, the second drag leaves the slider at 70, which is nearer max, yet ending
            // the drag sends it to min. The snap therefore follows the drag's direction, not the
            // nearer bound.
            EngineHost.RunFrames(3, Dt);
            // Releasing returns the click sample to 1. Pressing gives 0.95 for ScaleByPointer and
            // the down state's 0.5 for UITweenState.
            Near(Vector3.one, press.transform.localScale);
            Near(Vector3.one * 0.95f, hover.transform.localScale);
            Near(Vector3.one * 0.5f, button.transform.localScale);
            Near(-100, slider.transform.localPosition.x); // snapped to min

            ((IPointerExitHandler)byPointer).OnPointerExit(pointer);
            ((IPointerExitHandler)state).OnPointerExit(pointer);
            // Leaving returns both hover samples to scale 1 and the state sample to white, with no
            // pointer-up sent first.
            EngineHost.RunFrames(2, Dt);
            Near(Vector3.one, hover.transform.localScale);
            Near(Vector3.one, button.transform.localScale);
            Assert.Equal(Color.white, button.GetComponent<Image>().color);
        }
    }
}

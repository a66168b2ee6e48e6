/*
 * Checks the IxbeNix tween components. Each is added to an inactive GameObject, configured by
 * field name, then started by its auto setting on activation or by calling Tween, Toggle or a
 * pointer handler. The tests cover transform, value, frame, screen-effect, group, listener,
 * pointer-state and member-driving components, advancing the engine by fixed frames and asserting
 * midpoint or end states. Receiver is the shared target for components that write a field,
 * property or method by name, and RunComponentTests uses it as well.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeNix.Tween;
using IxbeNix.Tween.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Ixvalin.Tests
{
    public class TweenComponentTests : TweenTest
    {
        /// <summary>
        /// Target for the member-driving components: a public field, an auto property, and a method
        /// that records each argument in call order.
        /// </summary>
        public class Receiver : MonoBehaviour
        {
            public float level;
            public Color Tint { get; set; }
            public readonly List<Vector3> Moves = new List<Vector3>();
            public void Move(Vector3 to) { Moves.Add(to); }
        }

        [Fact]
        public void ComponentsStartByAutoAndTweenStopAndToggle()
        {
            var go = Inactive("tweened");
            var t = go.transform;
            // Awake, OnEnable and Start all fire when the object is activated, so the three
            // transform tweens run without any call.
            Make<TweenPosition>(go, "target", t, "to", new Vector3(4, 0, 0), "duration", 1f, "auto", AutoTween.Awake);
            Make<TweenRotation>(go, "target", t, "to", new Vector3(0, 90, 0), "duration", 1f, "auto", AutoTween.OnEnable);
            Make<TweenScale>(go, "target", t, "to", Vector3.one * 2, "duration", 1f, "auto", AutoTween.Start);
            var ui = Inactive("ui", typeof(Image), typeof(CanvasGroup));
            // Color and alpha have no auto setting and stay idle until started by code.
            var color = Make<TweenColor>(ui, "_graphic", ui.GetComponent<Image>(), "_from", Color.white, "_to", Color.black,
                "_enableFrom", true, "_enableTo", true, "duration", 1f);
            var alpha = Make<TweenAlpha>(ui, "_group", ui.GetComponent<CanvasGroup>(), "_from", 1f, "_to", 0f,
                "_enableFrom", true, "_enableTo", true, "duration", 1f);
            go.SetActive(true);
            ui.SetActive(true);

            EngineHost.RunFrames(5, Dt); // Start runs in the first frame
            Near(new Vector3(4, 0, 0), t.position);
            Near(90, t.eulerAngles.y);
            Near(Vector3.one * 2, t.localScale);
            Assert.Equal(Color.white, ui.GetComponent<Image>().color); // auto None: waits for Tween()

            color.Tween();
            alpha.Toggle(true); // the first run plays as configured
            EngineHost.RunFrames(2, Dt);
            // Stop freezes the color where it is. Halfway from white to black leaves r at 0.5
            // rather than jumping to either end.
            color.Stop();
            EngineHost.RunFrames(3, Dt);
            Near(0.5f, ui.GetComponent<Image>().color.r);
            Assert.Equal(0f, ui.GetComponent<CanvasGroup>().alpha);

            // A second Toggle(true) plays the alpha back from 0 to 1.
            alpha.Toggle(true);
            EngineHost.RunFrames(4, Dt);
            Assert.Equal(1f, ui.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void ValueComponentsReachTheirTargets()
        {
            var go = Inactive("values", typeof(Image), typeof(AudioSource), typeof(Slider), typeof(MeshRenderer));
            var image = go.GetComponent<Image>();
            var rt = go.GetComponent<RectTransform>();
            image.type = Image.Type.Filled;
            var material = go.GetComponent<MeshRenderer>().material;
            material.SetFloat("_Glow", 0); // the properties the art's shader has
            material.SetTextureOffset("_MainTex", Vector2.zero);
            var parent = new GameObject("parent", typeof(RectTransform)).GetComponent<RectTransform>();
            parent.sizeDelta = new Vector2(400, 300);
            var panel = Inactive("panel", typeof(RectTransform)).GetComponent<RectTransform>();
            panel.SetParent(parent, false);
            var light = new GameObject("light", typeof(Light)).GetComponent<Light>();
            var camera = new GameObject("camera", typeof(Camera)).GetComponent<Camera>();
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = Color.black;
            var tweens = new TweenComponent[]
            {
                Make<TweenFill>(go, "_target", image, "_from", 0f, "_to", 0.5f, "_enableFrom", true, "_enableTo", true),
                Make<TweenVolume>(go, "_target", go.GetComponent<AudioSource>(), "_to", 0.25f, "_enableTo", true),
                Make<TweenProgress>(go, "_slider", go.GetComponent<Slider>(), "_from", 0f, "_to", 0.75f, "_enableFrom", true, "_enableTo", true),
                Make<TweenSize>(go, "_target", rt, "_to", new Vector2(10, 20), "_enableTo", true),
                Make<TweenMaterial>(go, "_target", go.GetComponent<MeshRenderer>(), "_property", "_Glow", "_type", 1,
                    "_float", new FloatRange { from = 0, to = 2 }, "_enableFrom", true, "_enableTo", true),
                Make<TweenMaterialPath>(go, "_target", go.GetComponent<MeshRenderer>(), "_property", "_MainTex", "_type", 4,
                    "_offsets", new[] { Vector2.zero, Vector2.one, new Vector2(0.5f, 0) }),
                Make<TweenColorPath>(go, "_graphic", image, "_path", new[] { Color.white, Color.red, Color.black }),
                Make<TweenColor>(go, "_target", 1, "_light", light, "_to", Color.red, "_enableTo", true),
                Make<TweenAlpha>(go, "_target", 2, "_camera", camera, "_to", 0.5f, "_enableTo", true),
                Make<TweenAlignment>(panel.gameObject, "_target", panel, "_parent", parent, "_xTo", FlexiTween.HorizontalAlignment.LeftOnLeft,
                    "_yTo", FlexiTween.VerticalAlignment.BottomOnTop, "_horizontal", true, "_vertical", true),
            };
            // Every component gets a one-second duration. Only those deriving from
            // TweenEaseComponent also get EaseInOutCubic.
            foreach (TweenComponent tween in tweens)
            {
                Set(tween, "duration", 1f);
                if (tween is TweenEaseComponent)
                {
                    Set(tween, "ease", EasingCurve.EaseType.EaseInOutCubic);
                }
            }
            go.SetActive(true);
            panel.gameObject.SetActive(true);
            // All are started in the same frame after activation, so the halfway check on the fill
            // holds for the whole set.
            foreach (TweenComponent tween in tweens)
            {
                tween.Tween();
            }

            EngineHost.RunFrames(2, Dt);
            // EaseInOutCubic at 0.5 gives 4 × 0.5³ = 0.5, which is half of the 0 to 0.5 fill
            // range, 0.25.
            Near(0.25f, image.fillAmount); // EaseInOutCubic at half time
            EngineHost.RunFrames(2, Dt);

            Near(0.5f, image.fillAmount);
            Near(0.25f, go.GetComponent<AudioSource>().volume);
            Near(0.75f, go.GetComponent<Slider>().value);
            Assert.Equal(new Vector2(10, 20), rt.sizeDelta);
            Near(2, material.GetFloat("_Glow"));
            // The path ends on its last offset, (0.5, 0), not on (1, 1), which it passes through.
            Assert.Equal(new Vector2(0.5f, 0), material.GetTextureOffset("_MainTex"));
            Assert.Equal(Color.black, image.color);
            // The panel keeps the default 100 × 100 size in the 400 × 300 parent. A left edge on
            // -200 gives x -150, and a bottom edge on the top at 150 gives y 200.
            Near(new Vector3(-150, 200, 0), panel.position);
            Assert.Equal(Color.red, light.color);
            Assert.Equal(new Color(0, 0, 0, 0.5f), camera.backgroundColor); // left on the parent's left, bottom on its top
        }

        [Fact]
        public void FrameComponentsPlayBackAndForth()
        {
            var go = Inactive("frames", typeof(Image));
            var raw = Inactive("raw", typeof(RawImage)).GetComponent<RawImage>();
            var frames = Enumerable.Range(0, 4).Select(i => new Sprite()).ToArray();
            var textures = Enumerable.Range(0, 4).Select(i => (Texture)new Texture2D(i + 1, 1)).ToArray();
            var other = Inactive("other", typeof(Image));
            // There are four sprites and four textures. PingPong and BounceBack each play up to
            // the last frame and back to the first, and both directions are checked here.
            var sprites = Make<TweenSprites>(go, "_image", go.GetComponent<Image>(), "_sprites", frames, "duration", 1f, "loop", FlexiTween.LoopType.PingPong);
            var textured = Make<TweenTextures>(raw.gameObject, "_target", raw, "_textures", textures, "duration", 1f, "loop", FlexiTween.LoopType.BounceBack);
            var on = new Sprite();
            var off = new Sprite();
            var toggle = Make<TweenSwitch>(other, "_image", other.GetComponent<Image>(), "_onSprite", on, "_offSprite", off, "duration", 0.25f);
            go.SetActive(true);
            other.SetActive(true);
            raw.gameObject.SetActive(true);
            sprites.Tween();
            textured.Tween();

            EngineHost.RunFrames(1, Dt);
            Assert.Same(frames[1], go.GetComponent<Image>().sprite);
            EngineHost.RunFrames(3, Dt);
            Assert.Same(frames[3], go.GetComponent<Image>().sprite);
            Assert.Same(textures[3], raw.texture);
            EngineHost.RunFrames(2, Dt);
            Assert.Same(frames[2], go.GetComponent<Image>().sprite); // on the way back, half way
            EngineHost.RunFrames(2, Dt);
            Assert.Same(frames[0], go.GetComponent<Image>().sprite);
            Assert.Same(textures[0], raw.texture);

            // Toggle(false) ends on the on-sprite and Toggle(true) on the off-sprite.
            toggle.Toggle(false);
            EngineHost.RunFrames(2, Dt);
            Assert.Same(on, other.GetComponent<Image>().sprite);
            toggle.Toggle(true);
            EngineHost.RunFrames(2, Dt);
            Assert.Same(off, other.GetComponent<Image>().sprite);
        }

        [Fact]
        public void ScreenEffectsMaskShadowAndShake()
        {
            var cameraObject = new GameObject("camera", typeof(Camera));
            var go = Inactive("button", typeof(Image));
            var rt = go.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(128, 64);
            var mask = Make<TweenMask>(go, "_camera", cameraObject.GetComponent<Camera>(), "_from", Color.clear, "_to", Color.black, "duration", 1f);
            var shadow = Make<TweenShadow>(go, "_target", rt, "duration", 1f);
            var shaken = new GameObject("shaken").transform;
            var shake = Make<TweenShake>(go, "_target", shaken, "_positionAmount", 1f, "_rotationAmount", 10f, "duration", 1f);
            go.SetActive(true);
            mask.Tween();
            shake.Tween();
            // The shadow starts from a click rather than from Tween, and places its ripple at the
            // pointer position.
            shadow.OnPointerClick(new PointerEventData { position = new Vector2(10, 5) });

            EngineHost.RunFrames(2, Dt);
            // The mask tween creates its own object named --mask--, found here by name. It holds a
            // Canvas in camera space and the Image whose alpha it fades.
            var maskImage = GameObject.Find("--mask--").GetComponentInChildren<Image>();
            Assert.Equal(RenderMode.ScreenSpaceCamera, maskImage.GetComponent<Canvas>().renderMode);
            Near(0.5f, maskImage.color.a);
            var ripple = rt.GetComponentInChildren<RawImage>().rectTransform;
            Assert.Equal(64, ((RawImage)ripple.GetComponent<RawImage>()).texture.width); // the built-in ripple image
            Near(new Vector3(10, 5, 0), ripple.localPosition);
            Near(Vector3.one * 1.2f, ripple.localScale); // half of 128 / 64 * 1.2
            Assert.NotEqual(Vector3.zero, shaken.position);

            // After three more frames all three effects have ended: the mask is fully black, the
            // ripple child is removed and the shake is back at the origin.
            EngineHost.RunFrames(3, Dt);
            Assert.Equal(Color.black, maskImage.color);
            Assert.Null(rt.GetComponentInChildren<RawImage>()); // the ripple is gone
            Near(Vector3.zero, shaken.position);
        }

        [Fact]
        public void GroupPlaysPathsInSequenceAndParallelAndListenerForwardsEvents()
        {
            var go = Inactive("group");
            var t = new GameObject("moved").transform;
            var position = Make<TweenPositionPath>(go, "target", t, "path", new[] { Vector3.zero, new Vector3(2, 0, 0), new Vector3(2, 2, 0) }, "duration", 1f);
            var rotation = Make<TweenRotationPath>(go, "target", t, "path", new[] { Vector3.zero, new Vector3(0, 0, 90) }, "duration", 0.5f);
            // The scale path passes 4 at its midpoint and settles at 2.
            var scale = Make<TweenScalePath>(go, "target", t, "path", new[] { Vector3.one, Vector3.one * 4, Vector3.one * 2 }, "duration", 1f);
            // The group plays the position path and then the rotation path in sequence, with the
            // scale path alongside, and starts by itself on Start.
            Make<TweenGroup>(go, "_sequences", new TweenComponent[] { position, rotation }, "_parallels", new TweenComponent[] { scale }, "_auto", AutoTween.Start);
            var events = new List<string>();
            var start = new TweenEventListener.Event { enabled = true };
            start.AddPersistentListener(inversed => events.Add("start " + inversed));
            var end = new TweenEventListener.Event { enabled = true };
            end.AddPersistentListener(inversed => events.Add("end " + inversed));
            // Update is disabled, so no "update" entry may appear. Only the position tween's start
            // and end events are logged, each passing the inversed flag, False here.
            var update = new TweenEventListener.Event { enabled = false };
            update.AddPersistentListener(inversed => events.Add("update"));
            Make<TweenEventListener>(go, "_tween", position, "_start", start, "_update", update, "_end", end);
            go.SetActive(true);

            EngineHost.RunFrames(3, Dt); // Start, then half of the position path
            // Half of the position path is its middle point (2, 0, 0), and the parallel scale is
            // at its middle point 4 at the same moment.
            Near(new Vector3(2, 0, 0), t.position);
            Near(Vector3.one * 4, t.localScale);
            EngineHost.RunFrames(4, Dt);
            Near(new Vector3(2, 2, 0), t.position);
            // The rotation runs after the position path in the sequence, and has ended by now.
            Near(90, t.eulerAngles.z);
            Near(Vector3.one * 2, t.localScale);
            Assert.Equal(new[] { "start False", "end False" }, events);
        }

        [Fact]
        public void PointerStateTweensToNormalHoverAndPressed()
        {
            var go = Inactive("button", typeof(Image));
            var image = go.GetComponent<Image>();
            // Builds a state with a uniform scale and a color.
            TweenPointerState.State State(float scale, Color color) => new TweenPointerState.State { scale = Vector3.one * scale, color = color };
            var state = Make<TweenPointerState>(go, "_target", image, "_normal", State(1, Color.white), "_hover", State(1.25f, Color.red),
                "_pressed", State(0.5f, Color.black), "_scale", true, "_color", true, "duration", 0.5f);
            go.SetActive(true);
            var pointer = new PointerEventData();

            ((IPointerEnterHandler)state).OnPointerEnter(pointer);
            EngineHost.RunFrames(2, Dt);
            Near(Vector3.one * 1.25f, go.transform.localScale);
            Assert.Equal(Color.red, image.color);
            ((IPointerDownHandler)state).OnPointerDown(pointer);
            EngineHost.RunFrames(1, Dt);
            // Halfway from the hover scale to the pressed one is (1.25 + 0.5) / 2 = 0.875.
            Near(Vector3.one * 0.875f, go.transform.localScale); // half way to pressed
            ((IPointerUpHandler)state).OnPointerUp(pointer);
            EngineHost.RunFrames(2, Dt);
            // Releasing while the pointer is still inside returns to the hover state, not the
            // normal one.
            Near(Vector3.one * 1.25f, go.transform.localScale);
            ((IPointerExitHandler)state).OnPointerExit(pointer);
            EngineHost.RunFrames(2, Dt);
            // Exit returns to the normal state's scale 1 and white.
            Near(Vector3.one, go.transform.localScale);
            Assert.Equal(Color.white, image.color);
        }

        [Fact]
        public void MemberComponentsDriveFieldPropertyAndMethod()
        {
            var go = Inactive("members");
            var receiver = go.AddComponent<Receiver>();
            // Each member component writes its target by name: a field, a property, or, for the
            // method, one call per update carrying the current value.
            var field = Make<TweenField>(go, "component", receiver, "member", "level", "floatRange", new FloatRange { from = 0, to = 10 }, "duration", 1f);
            var property = Make<TweenProperty>(go, "component", receiver, "member", "Tint", "colorRange", new ColorRange { from = Color.black, to = Color.white }, "duration", 1f);
            var method = Make<TweenMethod>(go, "component", receiver, "member", "Move", "vector3Range", new Vector3Range { from = Vector3.zero, to = Vector3.one }, "duration", 1f, "inversed", true);
            go.SetActive(true);
            field.Tween();
            property.Tween();
            method.Tween();

            EngineHost.RunFrames(2, Dt);
            Near(5, receiver.level);
            // Stop freezes the field at 5, its halfway value from 0 to 10, while the property and
            // method run on to their ends.
            field.Stop();
            EngineHost.RunFrames(2, Dt);

            Near(5, receiver.level);
            Assert.Equal(Color.white, receiver.Tint);
            Assert.Equal(Vector3.one, receiver.Moves[0]); // inversed: from "to" back to "from"
            Assert.Equal(Vector3.zero, receiver.Moves[receiver.Moves.Count - 1]);
        }
    }
}

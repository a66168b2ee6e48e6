using IxbeNix.Tween.Components;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvalin.Tests
{
    public class TweenComponentTests : TweenTest
    {
        [Fact]
        public void ComponentsStartByAutoAndTweenStopAndToggle()
        {
            var go = Inactive("tweened");
            var t = go.transform;
            Make<TweenPosition>(go, "target", t, "to", new Vector3(4, 0, 0), "duration", 1f, "auto", AutoTween.Awake);
            Make<TweenRotation>(go, "target", t, "to", new Vector3(0, 90, 0), "duration", 1f, "auto", AutoTween.OnEnable);
            Make<TweenScale>(go, "target", t, "to", Vector3.one * 2, "duration", 1f, "auto", AutoTween.Start);
            var ui = Inactive("ui", typeof(Image), typeof(CanvasGroup));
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
            color.Stop();
            EngineHost.RunFrames(3, Dt);
            Near(0.5f, ui.GetComponent<Image>().color.r);
            Assert.Equal(0f, ui.GetComponent<CanvasGroup>().alpha);

            alpha.Toggle(true);
            EngineHost.RunFrames(4, Dt);
            Assert.Equal(1f, ui.GetComponent<CanvasGroup>().alpha);
        }
    }
}

/*
 * Exercises the shell views of the main scene once it has loaded. Each test calls Started, which
 * plays the scene with optional configuration overrides and keeps its Root in _root. It then finds
 * a view and drives it through application events queued by Raise, gestures sent by Swipe, or
 * direct method and command calls. After each step the engine runs some frames, and the test
 * checks visibility, shared context values and private UI fields that Get reads by reflection.
 * Raise depends on _root, so it works only after Started in the same test.
 */
using System.Reflection;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Graphical.Effects;
using Ixvalin.Tests.Start;
using TouchScript;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Response = Ixvalin.ComponentModel.Messages.Response;

namespace Ixvalin.Tests.Shell
{
    // The shell screens in the player's main scene, driven by events, taps, flicks and button calls.
    public class ShellTests : StartTest
    {
        private Root _root;

        /// <summary>
        /// Plays the scene with the given key and value pairs over the defaults, then runs frames
        /// until the shared context reports Loaded, so the lookup of the first T happens on a
        /// loaded scene rather than during start-up.
        /// </summary>
        private T Started<T>(params (string, object)[] config) where T : Component
        {
            _root = Play(config);
            RunUntil(() => _root.Context.ApplicationState == ApplicationState.Loaded);
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// Queues the event with its optional payload on the shared context, then runs two frames
        /// so the dispatch and the views' reaction are done before the caller asserts.
        /// </summary>
        private void Raise(ApplicationEvent e, object data = null)
        {
            _root.Context.QueueEvent(e, data);
            EngineHost.RunFrames(2);
        }

        /// <summary>
        /// Reads a private instance field by name. A misspelt name makes GetField return null, so
        /// the call throws a NullReferenceException, and a wrong T throws an InvalidCastException.
        /// </summary>
        private static T Get<T>(object view, string field)
        {
            return (T)view.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }

        /// <summary>
        /// Drags across the view's GestureArea child at height 900 from fromX to toX in 0.05 s;
        /// equal ends, as in the home test, make a tap instead of a flick.
        /// </summary>
        private static void Swipe(Component view, float fromX, float toX)
        {
            TouchManager.Swipe(view.transform.Find("GestureArea").gameObject, new Vector2(fromX, 900), new Vector2(toX, 900), 0.05f);
        }

        [Fact]
        public void ErrorToastsItsTextThenHidesOverdraftOpensPopupWhoseButtonsCloseIt()
        {
            var toast = Started<Toast>();

            Raise(ApplicationEvent.ApplicationErrorRaised, new ErrorContext(ApplicationError.SignInFailed, (int)Response.SignIn.States.InvalidPassword));
            Assert.True(toast.IsVisible);
            Assert.Equal("Invalid password", Get<Text>(toast, "_text").text);
            EngineHost.RunFrames(90); // in 0.2 s, shown 0.8 s, out 0.2 s
            Assert.False(toast.IsVisible);

            // A RequestImageFailed error with the Overdraft state opens the popup instead of the
            // toast, and its confirm button closes it again.
            var popup = Object.FindObjectOfType<Popup>();
            Raise(ApplicationEvent.ApplicationErrorRaised, new ErrorContext(ApplicationError.RequestImageFailed, (int)Response.GetRecoImage.States.Overdraft));
            Assert.True(popup.IsVisible);
            Assert.Equal("Target image's transaction balance has exceeded", Get<Text>(popup, "_confirmTitle").text);
            Get<Button>(popup, "_confirmButton").onClick.Invoke();
            Assert.False(popup.IsVisible);

            // -1 is no button index, so the later Equal proves the callback ran and received 1 for
            // the No button.
            int chosen = -1;
            popup.SendCommand(ApplicationCommand.ShowPopup, new PopupContext("Leave?", "Yes", "No") { Callback = i => chosen = i });
            Assert.Equal("No", Get<Text>(popup, "_noText").text);
            Get<Button>(popup, "_noButton").onClick.Invoke();
            Assert.Equal(1, chosen);
            Assert.False(popup.IsVisible);
        }

        [Fact]
        public void MaskShowsOnBeginWithThePercentageAndHidesOnCompleteOrError()
        {
            var mask = Started<Mask>();

            Raise(ApplicationEvent.UpdateDataBegin);
            Raise(ApplicationEvent.UpdateDataProgressChanged, 0.45f);
            Assert.True(mask.IsVisible);
            Assert.Equal("45", Get<Text>(mask, "_title").text);
            Raise(ApplicationEvent.UpdateDataComplete);
            Assert.False(mask.IsVisible);

            // Sign-in shows the mask too, and a raised NetworkUnavailable error hides it without
            // any Complete event.
            Raise(ApplicationEvent.SignInBegin);
            Assert.True(mask.IsVisible);
            Raise(ApplicationEvent.ApplicationErrorRaised, new ErrorContext(ApplicationError.NetworkUnavailable));
            Assert.False(mask.IsVisible);
        }

        [Fact]
        public void HomeSlidesPagesTapStartsTrackingStopBringsItBackDiscoveryOpensTheBrowser()
        {
            var home = Started<Home>(("interface.homeview.discovery.url", Server.BaseUrl + "news.html"));
            RunUntil(() => home.IsVisible);
            var slides = Object.FindObjectOfType<SlideShow>();
            var pages = Get<RectTransform[]>(slides, "_images");
            // FindIndex returns -1 while no image has reached that spot, so the page asserts only
            // pass once a slide has finished.
            System.Func<int> page = () => System.Array.FindIndex(pages, p => Mathf.Round(p.localPosition.x) == 50); // half the width
            EngineHost.RunFrames(10);

            slides.SlideLeft();
            EngineHost.RunFrames(20);
            Assert.Equal(1, page());
            slides.SlideRight();
            EngineHost.RunFrames(20);
            Assert.Equal(0, page());
            EngineHost.RunFrames(50); // auto.length 0.8 s
            Assert.Equal(1, page());

            // Equal start and end x make a tap on the home screen, which starts tracking and hides
            // home.
            Swipe(home, 540, 540);
            EngineHost.RunFrames(30);
            Assert.Equal(VuforiaState.Tracking, home.Context.VuforiaState);
            Assert.False(home.IsVisible);
            home.SendCommand(ApplicationCommand.StopTracking); // TargetTracking's button
            EngineHost.RunFrames(30);
            Assert.True(home.IsVisible);

            home.OpenDiscovery();
            var browser = Object.FindObjectOfType<WebBrowser>();
            RunUntil(() => browser.GetComponent<UniWebView>().LoadedUrl == Server.BaseUrl + "news.html");
            Assert.True(browser.IsVisible);
        }

        [Fact]
        public void BackgroundTakesTheIdleCameraBlurredAndGivesItBackOnTrackingOrPause()
        {
            var background = Started<Background>();
            var camera = Camera.main;
            var blur = camera.GetComponent<BlurOptimized>();
            EngineHost.RunFrames(30);
            // While idle, the main camera renders into the context's video texture, the background
            // image shows that same texture, and the blur runs at size 3.
            Assert.Same(background.Context.VideoTexture, camera.targetTexture);
            Assert.Same(camera.targetTexture, Get<RawImage>(background, "_background").texture);
            Assert.True(blur.enabled);
            Assert.Equal(3f, blur.blurSize);

            var recognition = Add<RootTests.Recognition>();
            recognition.Set(VuforiaState.Tracking);
            EngineHost.RunFrames(30);
            // Tracking gives the camera back to the screen by clearing its target texture, and it
            // switches the blur off.
            Assert.Null(camera.targetTexture);
            Assert.False(blur.enabled);
            recognition.Set(VuforiaState.Idle);
            EngineHost.RunFrames(8);
            // Eight frames after the return to idle, the blur size lies strictly between 0 and 3,
            // so it ramps up rather than jumping; later it reaches 3 again.
            Assert.InRange(blur.blurSize, 0.001f, 2.999f);
            EngineHost.RunFrames(30);
            Assert.Equal(3f, blur.blurSize);
            Assert.NotNull(camera.targetTexture);

            Raise(ApplicationEvent.Paused);
            Assert.Null(camera.targetTexture);
            Raise(ApplicationEvent.Resumed);
            Assert.Same(background.Context.VideoTexture, camera.targetTexture);
        }

        [Fact]
        public void SideMenuFlicksInShowsCacheSizeAboutGoesBackToOptionsEdgeFlickCloses()
        {
            var content = Started<Content>();
            var dock = Object.FindObjectOfType<Dock>();
            EngineHost.RunFrames(30);
            // A right-to-left swipe from x 1000 to 400 opens the side menu content and hides the
            // dock.
            Swipe(content, 1000, 400);
            EngineHost.RunFrames(30);
            Assert.True(content.IsVisible);
            Assert.False(dock.IsVisible);

            // Fetching a page through the networking WWW wrapper puts data in the cache, so the
            // settings page shows a non-zero size; the using block disposes the request once it
            // has finished.
            using (var page = new Ixvalin.Networking.Policy.WWW(Server.BaseUrl + "discovery.html", true))
            {
                RunUntil(() => !page.keepWaiting);
            }
            var settings = Object.FindObjectOfType<Settings>();
            var size = Get<Text>(settings, "_cacheText");
            settings.Show();
            // The pattern accepts 0.10 KB to 0.99 KB: a zero, a point, a non-zero digit and one
            // more digit.
            Assert.Matches(@"^0\.[1-9]\d KB$", size.text);
            settings.Context.ClearCache();
            Assert.Equal("0.00 KB", size.text);

            var options = Object.FindObjectOfType<Options>();
            var about = Object.FindObjectOfType<About>();
            // Options is hidden first, so Back from About has to bring it back rather than find it
            // already visible.
            options.Hide();
            about.Show();
            Assert.Equal("Ixvalin AR" + System.Environment.NewLine + "Version\u00a01.0", Get<Text>(about, "_text").text);
            about.Back();
            Assert.False(about.IsVisible);
            Assert.True(options.IsVisible);

            // A swipe that starts at the left edge, x 20, and moves right closes the menu and
            // brings the dock back.
            Swipe(settings, 20, 600);
            EngineHost.RunFrames(30);
            Assert.False(content.IsVisible);
            Assert.True(dock.IsVisible);
        }

        [Fact]
        public void BrowserLoadsPagesGoesBackAndForwardClosesEitherWayAndReopens()
        {
            var browser = Started<WebBrowser>();
            var camera = Camera.main; // the background's while idle, the screen's while paused
            string first = Server.BaseUrl + "discovery.html", second = Server.BaseUrl + "news.html";
            EngineHost.RunFrames(30);

            browser.Open(first);
            var view = browser.GetComponent<UniWebView>();
            RunUntil(() => view.LoadedUrl == first && view.IsShown);
            Assert.True(browser.IsVisible);
            Assert.Contains("<title>Discovery</title>", view.LoadedText);
            Assert.Null(camera.targetTexture);

            browser.Open(second);
            RunUntil(() => view.LoadedUrl == second);
            browser.Backward();
            RunUntil(() => view.LoadedUrl == first);
            Assert.True(Get<Button>(browser, "_forward").interactable);
            browser.Forward();
            RunUntil(() => view.LoadedUrl == second && Get<Button>(browser, "_backward").interactable);
            browser.Reload();
            // Reload disables the refresh button at once, and the wait shows that it comes back
            // when loading ends.
            Assert.False(Get<Button>(browser, "_refresh").interactable);
            RunUntil(() => Get<Button>(browser, "_refresh").interactable);

            // The close button hides the browser, clears the context's URL and gives the
            // background its camera texture again.
            browser.CloseWebBrowser();
            EngineHost.RunFrames(2);
            Assert.False(browser.IsVisible);
            Assert.Null(browser.Context.Url);
            Assert.NotNull(camera.targetTexture);

            browser.Open(first);
            // The component is fetched again and tested with Unity's object truth check before
            // IsShown, so the wait does not rely on the earlier view reference.
            RunUntil(() => browser.GetComponent<UniWebView>() && browser.GetComponent<UniWebView>().IsShown);
            browser.GetComponent<UniWebView>().RequestClose();
            EngineHost.RunFrames(2);
            Assert.False(browser.IsVisible);
            Assert.Null(browser.Context.Url);
            Assert.NotNull(camera.targetTexture);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DebugConsoleKeepsTheLogAndThreeEndingTouchesToggleItOnlyWhenEnabled(bool enabled)
        {
            var console = Started<Diagnostics.DebugConsole>(("developer.debug.enabled", enabled), ("developer.debug.maxlog", 2));
            // Two identical logs merge into one entry with a count, shown as a [2].
            Debug.Log("a");
            Debug.Log("a");
            Debug.LogError("b");
            var panel = console.transform.Find("--DebugConsole--");
            Assert.Equal(enabled, panel != null);
            Assert.True(Log.Contains("Error: b")); // the console passes each log on to the handler it replaced
            if (!enabled)
            {
                return;
            }
            var text = panel.GetComponentInChildren<Text>(true);
            Assert.Equal("<color=yellow>a [2]</color>" + System.Environment.NewLine + "<color=red>b [1]</color>", text.text);
            // A third distinct message pushes out the oldest entry, a, which keeps the two newest
            // under maxlog 2.
            Debug.Log("c");
            Assert.Equal("<color=red>b [1]</color>" + System.Environment.NewLine + "<color=yellow>c [1]</color>", text.text);

            // Three touches ending in one frame show the panel, two do nothing, and three again
            // hide it.
            EngineHost.SetTouches(TouchPhase.Ended, TouchPhase.Ended, TouchPhase.Ended);
            EngineHost.Frame();
            Assert.True(panel.gameObject.activeSelf);
            EngineHost.SetTouches(TouchPhase.Ended, TouchPhase.Ended);
            EngineHost.Frame();
            EngineHost.SetTouches(TouchPhase.Ended, TouchPhase.Ended, TouchPhase.Ended);
            EngineHost.Frame();
            Assert.False(panel.gameObject.activeSelf);
        }
    }
}

/*
 * Builds the content scenes that appear on a recognised target, each from the JSON the server
 * sends. Started plays the main scene against a local server data folder and waits until Home is
 * shown. It then creates an ImageTargetBehaviour five units ahead and forces the tracking state to
 * Tracked. Built runs SceneFactory.Build on that target as a coroutine until the scene is done.
 * The tests then check the GameObjects, view models and event handling each category leaves under
 * the target, and that Unload removes them.
 */
using System.IO;
using System.Reflection;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Graphical;
using Ixvalin.Tests.Networking;
using Ixvalin.Tests.Start;
using Newtonsoft.Json.Linq;
using TouchScript;
using UnityEngine;
using Scene = Ixvalin.Graphical.Scene;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using UnityEngine.UI;
using Vuforia;
using Xunit;

namespace Ixvalin.Tests.Scenes
{
    // Scenes built on a GameObject standing where a recognised target would be, in the player's main scene,
    // their content served by the server stand-in.
    public class SceneTests : StartTest
    {
        /// <summary>
        /// The root started by Play; Raise queues its application events on this root's context.
        /// </summary>
        private Root _root;
        /// <summary>
        /// The target every scene is built under; recreated by each Started call.
        /// </summary>
        private ImageTargetBehaviour _target;

        private void Started(params (string, object)[] config)
        {
            // Files the tests write into this folder are what the server serves at Server.BaseUrl.
            Server.DataFolder = Path.Combine(DataFolder, "server");
            Directory.CreateDirectory(Server.DataFolder);
            // Each tuple is a setting name and value handed to Play, for example
            // ("interaction.js.translate", false).
            _root = Play(config);
            RunStartUp(_root);
            EngineHost.RunFrames(60); // Home shown (it resumes the camera at the end of its fade-in)
            _target = new GameObject("Target").AddComponent<ImageTargetBehaviour>();
            _target.transform.position = new Vector3(0, 0, 5);
            // Sets VuforiaViewModel's private static tracking state by reflection, so scenes start
            // as if the target were already tracked.
            typeof(VuforiaViewModel).GetField("_vuforiaState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, VuforiaState.Tracked);
        }

        private void Raise(ApplicationEvent e, object data = null)
        {
            _root.Context.QueueEvent(e, data);
            // 30 frames give the event's handlers and any animation they start time to finish.
            EngineHost.RunFrames(30);
        }

        // SceneFactory.Build on the target, run as a coroutine of the target's behaviour until done.
        private Scene Built(string json)
        {
            Scene scene = SceneFactory.Build(JToken.Parse(json), _target);
            _target.StartCoroutine(scene);
            RunUntil(() => scene.IsDone);
            return scene;
        }

        // A TwoD scene 1000 x 500 px with these elements (JSON objects), its sources on the server stand-in.
        private string TwoD(params string[] elements)
        {
            // "~/" in any element becomes Server.BaseUrl, so sources point at files written to
            // Server.DataFolder.
            return @"{ ""category"": ""TwoD"", ""width"": 1000, ""height"": 500, ""elements"": [ " + string.Join(", ", elements).Replace("~/", Server.BaseUrl) + " ] }";
        }

        /// <summary>
        /// Checks the element's local position and size on the canvas and returns it for further
        /// checks.
        /// </summary>
        private static RectTransform Placed(Transform canvas, string name, Vector3 position, Vector2 size)
        {
            var rect = (RectTransform)canvas.Find(name);
            Assert.Equal(position, rect.localPosition);
            Assert.Equal(size, rect.sizeDelta);
            return rect;
        }

        [Fact]
        public void TwoDSceneDownloadsItsElementsOntoTheCanvasFadesInAndUnloads()
        {
            Started();
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "pic.png"), HttpTest.Png);
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "clip.wav"), DownloaderTests.Wav(8000, 8000));
            // 64 zero bytes are enough because the video is only checked for having been
            // downloaded and loaded from a local file.
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "clip.mp4"), new byte[64]);
            var progress = new System.Collections.Generic.List<float>();

            Scene scene = SceneFactory.Build(JToken.Parse(TwoD(
                @"{ ""type"": ""Image"", ""source"": ""~/pic.png"", ""color"": ""#FF0000"", ""position"": { ""x"": -200, ""y"": 100, ""z"": 0 }, ""size"": { ""width"": 300, ""height"": 200 } }",
                @"{ ""type"": ""Text"", ""text"": ""Hello"", ""color"": ""#00FF00"", ""fontsize"": 24, ""position"": { ""x"": 200, ""y"": 100, ""z"": 0 }, ""size"": { ""width"": 300, ""height"": 100 } }",
                @"{ ""type"": ""Audio"", ""source"": ""~/clip.wav"", ""autoplay"": true, ""position"": { ""x"": -200, ""y"": -150, ""z"": 0 }, ""size"": { ""width"": 200, ""height"": 100 } }",
                @"{ ""type"": ""Video"", ""source"": ""~/clip.mp4"", ""loop"": true, ""position"": { ""x"": 200, ""y"": -150, ""z"": -1 }, ""size"": { ""width"": 320, ""height"": 180 } }")), _target);
            // Subscribing before the coroutine starts captures every progress report, and the last
            // one must be 1.
            scene.ProgressChanged += progress.Add;
            _target.StartCoroutine(scene);
            RunUntil(() => scene.IsDone);

            Assert.True(scene.Success);
            Assert.Equal(1f, progress[progress.Count - 1]);
            Transform canvas = _target.transform.Find("TwoD");
            // The canvas's CanvasGroup reaching alpha 1 shows the fade-in has finished by the time
            // IsDone is true.
            Assert.Equal(1f, canvas.GetComponent<CanvasGroup>().alpha);
            Assert.NotNull(canvas.GetComponent<TwoDSceneViewModel>());
            var image = Placed(canvas, "Image", new Vector3(-200, 100, 0), new Vector2(300, 200)).GetComponent<RawImage>();
            Assert.Equal(3, image.texture.width);
            Assert.Equal(Color.red, image.color);
            var text = Placed(canvas, "Text", new Vector3(200, 100, 0), new Vector2(300, 100)).Find("Text").GetComponent<Text>();
            Assert.Equal(("Hello", new Color(0, 1, 0, 1), 24), (text.text, text.color, text.fontSize));
            var audio = Placed(canvas, "AudioPlayer(Clone)", new Vector3(-200, -150, 0), new Vector2(200, 100)).GetComponent<AudioPlayerViewModel>();
            Assert.Equal(1f, audio.GetComponent<AudioSource>().clip.length);
            var video = Placed(canvas, "VideoPlayer(Clone)", new Vector3(200, -150, -1), new Vector2(320, 180)).GetComponent<MediaPlayerCtrl>();
            Assert.True(video.GetComponent<VideoPlayerViewModel>() && video.m_bLoop && video.LoadedFile.StartsWith("file://"));

            // Unload removes everything built under the target within one frame.
            scene.Unload();
            EngineHost.RunFrames(1);
            Assert.Equal(0, _target.transform.childCount);
        }

        [Fact]
        public void AnElementMissingOnTheServerFailsTheScene()
        {
            Started();
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "pic.png"), HttpTest.Png);

            // The video's source has no file on the server, so the whole scene fails even though
            // the image downloads.
            Scene scene = Built(TwoD(
                @"{ ""type"": ""Image"", ""source"": ""~/pic.png"", ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 } }",
                @"{ ""type"": ""Video"", ""source"": ""~/gone.mp4"", ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 } }"));

            Assert.False(scene.Success);
            // A failed scene still leaves its TwoD canvas, but never gets a TwoDSceneViewModel.
            Assert.Null(_target.transform.Find("TwoD").GetComponent<TwoDSceneViewModel>());
        }

        [Fact]
        public void ElementsWithoutColoursShowTheirPicturesAndAudioWithoutOrWithAnUpperCaseSourceLoads()
        {
            Started();
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "pic.png"), HttpTest.Png);
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "CLIP.WAV"), DownloaderTests.Wav(8000, 8000));

            // Covers four cases: an image with no color, a text whose background is a picture, an
            // audio source spelled in capitals, and an audio element with no source at all.
            Scene scene = Built(TwoD(
                @"{ ""type"": ""Image"", ""source"": ""~/pic.png"", ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 } }",
                @"{ ""type"": ""Text"", ""text"": ""On"", ""background"": { ""source"": ""~/pic.png"" }, ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 } }",
                @"{ ""type"": ""Audio"", ""source"": ""~/CLIP.WAV"", ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 } }",
                @"{ ""type"": ""Audio"", ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 } }"));

            Assert.True(scene.Success);
            Transform canvas = _target.transform.Find("TwoD");
            Assert.Equal((Color.white, Color.white), (canvas.Find("Image").GetComponent<RawImage>().color, canvas.Find("Text").GetComponent<RawImage>().color));
            // Both audio elements get a player, including the one without a source.
            Assert.Equal(2, canvas.GetComponentsInChildren<AudioPlayerViewModel>().Length);
        }

        [Fact]
        public void ATwoDSceneWithoutSizeGetsAFiniteScaleAndScenesThatBuiltNothingUnload()
        {
            Started();
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "pic.png"), HttpTest.Png);

            // With no width or height, the canvas scale must still come out as exactly 1 rather
            // than a division by zero.
            Built(@"{ ""category"": ""TwoD"", ""elements"": [ { ""type"": ""Image"", ""source"": """ + Server.BaseUrl + @"pic.png"", ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 } } ] }");
            Assert.Equal(Vector3.one, _target.transform.Find("TwoD").localScale);
            // An empty TwoD scene, and a Unity scene whose bundle is missing from the server, must
            // both unload without throwing.
            Built(@"{ ""category"": ""TwoD"", ""width"": 1000, ""height"": 500 }").Unload();
            Built(@"{ ""category"": ""Unity"", ""assetbundle"": """ + Server.BaseUrl + @"gone.bundle"" }").Unload();
        }

        [Fact]
        public void TappingAnImageOrTextWithOpenUrlOpensItInTheBrowser()
        {
            Started();
            Built(TwoD(
                @"{ ""type"": ""Image"", ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 }, ""command"": { ""type"": ""OpenUrl"", ""data"": ""~/news.html"" } }",
                @"{ ""type"": ""Text"", ""text"": ""More"", ""position"": { ""x"": 0, ""y"": 0, ""z"": 0 }, ""size"": { ""width"": 10, ""height"": 10 }, ""command"": { ""type"": ""OpenUrl"", ""data"": ""discovery.html"" } }"));
            Transform canvas = _target.transform.Find("TwoD");
            var browser = Object.FindObjectOfType<WebBrowser>();

            // A swipe whose start and end are the same point, over 0.05 s, acts as a tap.
            TouchManager.Swipe(canvas.Find("Image").gameObject, new Vector2(500, 500), new Vector2(500, 500), 0.05f);
            RunUntil(() => browser.GetComponent<UniWebView>().LoadedUrl == Server.BaseUrl + "news.html");
            browser.CloseWebBrowser();
            EngineHost.RunFrames(30);
            // The text's tap target is its inner "Text" child. Its relative data,
            // "discovery.html", is expected to resolve against Server.BaseUrl.
            TouchManager.Swipe(canvas.Find("Text/Text").gameObject, new Vector2(500, 500), new Vector2(500, 500), 0.05f);
            RunUntil(() => browser.GetComponent<UniWebView>().LoadedUrl == Server.BaseUrl + "discovery.html");
        }

        [Fact]
        public void UnitySceneLoadsTheBundlesScenesAdoptsThePlayerRootsAndUnloads()
        {
            Started();
            // The bundle file describes two scenes. Content holds a Player-tagged root with a
            // PlayMakerFSM and an EditorOnly root; Extra holds a second Player-tagged root.
            File.WriteAllText(Path.Combine(Server.DataFolder, "content.bundle"), @"{ ""scenes"": {
  ""Assets/Content.unity"": [
    { ""name"": ""Show"", ""tag"": ""Player"", ""components"": [ { ""type"": ""PlayMakerFSM"", ""fields"": { ""_variables"": [ ""tracked=false"", ""paused=false"" ] } } ] },
    { ""name"": ""Gizmo"", ""tag"": ""EditorOnly"" } ],
  ""Assets/Extra.unity"": [ { ""name"": ""Plain"", ""tag"": ""Player"" } ] } }");

            Scene scene = Built(@"{ ""category"": ""Unity"", ""assetbundle"": """ + Server.BaseUrl + @"content.bundle"" }");
            // Two more frames let the adopted roots run Start, where the FSM receives OnTracked.
            EngineHost.RunFrames(2);

            Assert.True(scene.Success);
            Assert.Equal(1f, scene.Progress);
            Transform show = _target.transform.Find("Show");
            var fsm = show.GetComponent<PlayMakerFSM>();
            Assert.NotNull(show.GetComponent<UnityPlayMakerViewModel>());
            Assert.NotNull(_target.transform.Find("Plain").GetComponent<UnitySceneViewModel>());
            // Roots tagged EditorOnly are not kept after loading.
            Assert.Null(GameObject.Find("Gizmo"));
            Assert.True(SceneManager.GetSceneByName("Extra").isLoaded);
            Assert.Equal("OnTracked", fsm.SentEvents[0]); // on Start, the target being tracked
            fsm.SentEvents.Clear();
            Raise(ApplicationEvent.TargetLost);
            Raise(ApplicationEvent.TargetTracked);
            Raise(ApplicationEvent.Paused);
            Raise(ApplicationEvent.Resumed);
            Assert.Equal(new[] { "OnLost", "OnTracked", "OnTrackingPaused", "OnTrackingResumed" }, fsm.SentEvents);
            // The FSM's tracked variable is true again after TargetTracked, which was the last
            // tracking event raised.
            Assert.True(fsm.FsmVariables.FindFsmBool("tracked").Value);

            scene.Unload();
            EngineHost.RunFrames(1);
            Assert.Equal(0, _target.transform.childCount);
            // Unloading removes the adopted roots from the target and unloads the Content scene.
            Assert.False(SceneManager.GetSceneByName("Content").isLoaded);
        }

        [Fact]
        public void ThreeJsSceneBuildsItsRootAndUnloads()
        {
            Started();

            Scene scene = Built(@"{ ""category"": ""ThreeJs"", ""json"": ""{}"" }");
            EngineHost.RunFrames(1);

            Assert.True(scene.Success);
            Assert.Equal(1f, scene.Progress);
            // ThreeJs scenes get a "ThreeJs" root with a ThreeJsSceneViewModel, here from an empty
            // json object.
            Assert.NotNull(_target.transform.Find("ThreeJs").GetComponent<ThreeJsSceneViewModel>());
            scene.Unload();
            EngineHost.RunFrames(1);
            Assert.Null(_target.transform.Find("ThreeJs"));
        }

        [Fact]
        public void DragRotatesPinchZoomsWhereAllowedResetAnimatesBackAndLostTrackedMoveToOverlayAndBack()
        {
            // Translation by touch is switched off, and the overlay position (0, 1, 3) is the
            // point in camera space that a lost scene moves to.
            Started(("interaction.js.translate", false), ("overlay.js.position", "(0, 1, 3)"));
            Built(@"{ ""category"": ""ThreeJs"", ""json"": ""{}"" }");
            Transform scene = _target.transform.Find("ThreeJs");
            EngineHost.RunFrames(1);

            // One finger dragging 200 px rotates the scene. Two fingers moving apart by 50 px each
            // scale it up.
            TouchManager.Move((new Vector2(100, 500), new Vector2(300, 500)));
            Assert.True(Quaternion.Angle(Quaternion.identity, scene.rotation) > 10f);
            TouchManager.Move((new Vector2(100, 500), new Vector2(50, 500)), (new Vector2(300, 500), new Vector2(350, 500)));
            Assert.True(scene.localScale.x > 1.1f);
            // The scene must not move, because translate is turned off in the settings.
            Assert.Equal(new Vector3(0, 0, 5), scene.position);

            // ResetTarget animates rotation and scale back to their starting values within 30
            // frames.
            _root.SendCommand(ApplicationCommand.ResetTarget);
            EngineHost.RunFrames(30);
            Assert.True(Quaternion.Angle(Quaternion.identity, scene.rotation) < 0.1f);
            Assert.Equal(1f, scene.localScale.x, 3);

            Raise(ApplicationEvent.TargetLost);
            // When tracking is lost, the scene moves to the overlay point in front of the camera.
            // When tracking returns, it goes back to the target at (0, 0, 5).
            Assert.Equal(Camera.main.transform.TransformPoint(new Vector3(0, 1, 3)), scene.position);
            Raise(ApplicationEvent.TargetTracked);
            Assert.Equal(new Vector3(0, 0, 5), scene.position);
        }

        [Fact]
        public void ResumedWithoutAPauseLeavesOneHandlerPerDrag()
        {
            Started();
            Built(@"{ ""category"": ""ThreeJs"" }");
            Transform scene = _target.transform.Find("ThreeJs");
            EngineHost.RunFrames(1);
            TouchManager.Move((new Vector2(100, 500), new Vector2(200, 500)));
            float once = Quaternion.Angle(Quaternion.identity, scene.rotation);

            // Raising Resumed with no Paused before it must not register a second drag handler.
            // Otherwise the same drag would rotate the scene twice as far.
            Raise(ApplicationEvent.Resumed);
            TouchManager.Move((new Vector2(100, 500), new Vector2(200, 500)));
            // Two equal drags give twice the first angle, within one degree.
            Assert.Equal(2 * once, Quaternion.Angle(Quaternion.identity, scene.rotation), 1);
        }

        [Fact]
        public void ProgressPieOnTheTargetShowsTheDownloadPercentage()
        {
            Started();
            // As the recognition views place the loading style on TargetState Loading.
            var request = Resources.LoadAsync<GameObject>("Views/ProgressPie");
            var pie = (GameObject)Object.Instantiate(request.asset);
            pie.transform.SetParent(_target.transform, false);
            pie.GetComponent<Canvas>().worldCamera = Camera.main;
            EngineHost.RunFrames(1);
            var view = pie.GetComponent<ProgressPie>();
            view.Show();

            // The download progress 0.45 is shown on the pie as 45.
            Raise(ApplicationEvent.DownloadSceneProgressChanged, 0.45f);
            Assert.True(view.IsVisible);
            Assert.Equal("45", Field<Text>(view, "_text").text.Trim()); // "P0" of the invariant culture is "45 %"
            // Hide takes effect within 30 frames.
            view.Hide();
            EngineHost.RunFrames(30);
            Assert.False(view.IsVisible);
        }
    }
}

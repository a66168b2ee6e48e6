/*
 * Tests the tracked-target HUD and the Capture view once a target is in view. Track starts the
 * scene in Local mode, waits for idle scanning with an active camera, finds the HUD and adds Heard
 * to catch target commands. It then starts tracking, puts target A in view and waits until the HUD
 * shows. _root, _hud and _heard are set only there, so each test calls it first. The tests then
 * check the commands heard, album items, the bookmark toggle, recording, and saving and sharing a
 * screenshot through the test server.
 */
using System.Collections.Generic;
using System.IO;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.ComponentModel.Observable;
using Ixvalin.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using GetMatches = Ixvalin.ComponentModel.Messages.Response.GetMatches;

namespace Ixvalin.Tests.Tracked
{
    // The tracked-target HUD and the capture screen in the player's main scene, Local mode, target A in view.
    public class TrackedTests : StartTest
    {
        /// <summary>
        /// Records which of the three target commands was sent, in arrival order, taking the
        /// command from the event arguments.
        /// </summary>
        public class Heard : ViewModel
        {
            public readonly List<object> Commands = new List<object>();

            [EventCallback(ApplicationCommand.ResetTarget)]
            [EventCallback(ApplicationCommand.AddTarget2Album)]
            [EventCallback(ApplicationCommand.DeleteTargetFromAlbum)]
            private void On(EventArgs e) { Commands.Add(e.Event); }
        }

        private Root _root;
        private TargetTracked _hud;
        private Heard _heard;

        public TrackedTests()
        {
            Server.DataFolder = Path.Combine(DataFolder, "server");
        }

        private static T View<T>() where T : Component => Object.FindObjectOfType<T>();

        // The player's start in Local mode (a recording ends by itself within 0.9 s), scanning, then the host puts a target in view.
        private void Track(bool persistent = true)
        {
            // A 0.9 s maximum length lets a recording left running stop by itself within the test.
            _root = Play(("vuforia.mode", "Local"), ("vuforia.target.persistent", persistent), ("recording.maxlength", 0.9f));
            RunUntil(() => _root.Context.VuforiaState == VuforiaState.Idle && CameraDevice.Instance.IsActive());
            _hud = View<TargetTracked>();
            _heard = Add<Heard>();
            _hud.SendCommand(ApplicationCommand.StartTracking);
            EngineHost.RunFrames(2);
            Assert.False(_hud.IsVisible);
            VuforiaHost.InView("A");
            RunUntil(() => _hud.IsVisible);
        }

        private void Raise(ApplicationEvent e, object data)
        {
            _root.Context.QueueEvent(e, data);
            EngineHost.RunFrames(2);
        }

        /// <summary>
        /// Writes a PNG of the given size into the served folder and returns its URL; each file
        /// gets its own size, so a test can tell which image loaded from its width or height.
        /// </summary>
        private string Icon(string name, int width, int height)
        {
            Directory.CreateDirectory(Server.DataFolder);
            File.WriteAllBytes(Path.Combine(Server.DataFolder, name), new Texture2D(width, height).EncodeToPNG());
            return Server.BaseUrl + name;
        }

        [Fact]
        public void HudShowsOnTrackedResetSendsResetTargetCloseReturnsToScanningHidesOnIdle()
        {
            Track(false);

            _hud.ResetTarget();
            EngineHost.RunFrames(2);
            Assert.Equal(new object[] { ApplicationCommand.ResetTarget }, _heard.Commands);

            // Closing the target hides the HUD but stays in Tracking, which returns to scanning.
            _hud.CloseTarget();
            EngineHost.RunFrames(30);
            Assert.Equal(VuforiaState.Tracking, _root.Context.VuforiaState);
            Assert.False(_hud.IsVisible);

            VuforiaHost.OutOfView("A"); // disposed
            EngineHost.RunFrames(2);
            // A new target B shows the HUD again; StopTracking then goes back to Idle and hides
            // it.
            VuforiaHost.InView("B");
            RunUntil(() => _hud.IsVisible);
            _hud.SendCommand(ApplicationCommand.StopTracking);
            EngineHost.RunFrames(30);
            Assert.Equal(VuforiaState.Idle, _root.Context.VuforiaState);
            Assert.False(_hud.IsVisible);
        }

        [Fact]
        public void MatchesFillTheAlbumListAndAClickSwitchesToTheSecondAlbum()
        {
            Track();
            var image = new RecoImage { ID = 7, Name = "Poster" };
            var albums = new[]
            {
                new RecoAlbum { Name = "Spring", Icon = Icon("spring.png", 2, 3), Image = image, User = new User { Name = "ann" } },
                new RecoAlbum { Name = "Autumn", Icon = Icon("autumn.png", 4, 5), Image = image, User = new User { Name = "bob" } }
            };

            Raise(ApplicationEvent.RequestMatchesComplete, new GetMatches { Albums = albums });
            Album[] items = null;
            // items is reassigned inside the condition, so after the wait it holds the last
            // lookup, with both albums present and the second thumbnail loaded.
            RunUntil(() => (items = _hud.GetComponentsInChildren<Album>()).Length == 2 && Field<RawImage>(items[1], "_thumb").texture != null);
            Assert.Equal(new[] { "Spring", "Poster", "ann" }, System.Array.ConvertAll(new[] { "_albumTitle", "_imageTitle", "_userName" }, f => Field<Text>(items[0], f).text));
            Assert.Equal("bob", Field<Text>(items[1], "_userName").text);
            // Height 5 identifies autumn.png, which Icon wrote as 4 by 5.
            Assert.Equal(5, Field<RawImage>(items[1], "_thumb").texture.height);
            Assert.True(Field<Image>(_hud, "_hint").gameObject.activeSelf);

            // Switching makes the second album current, selects only that item, and loads its
            // thumbnail into the HUD, where width 4 again identifies autumn.png.
            items[1].Switch();
            RunUntil(() => Field<RawImage>(_hud, "_thumb").texture != null);
            Assert.Same(albums[1], _hud.Context.CurrentAlbum);
            Assert.Equal("Autumn", Field<Text>(_hud, "_albumTitle").text);
            Assert.Equal(new[] { false, true }, System.Array.ConvertAll(items, a => a.Context.IsSelected));
            Assert.Equal(4, Field<RawImage>(_hud, "_thumb").texture.width);
        }

        [Fact]
        public void BookmarkStateSetsTheToggleSilentlyAndTogglingSendsAddOrDelete()
        {
            Track();
            var toggle = Field<Toggle>(_hud, "_bookmarkToggle");

            // The bookmark state event sets the toggle without sending any bookmark command.
            Raise(ApplicationEvent.CheckBookmarkStateComplete, true);
            Assert.True(toggle.isOn);
            Assert.Empty(_heard.Commands);

            // Turning the toggle off and then on by hand sends Delete and then Add, in that order.
            toggle.isOn = false;
            toggle.isOn = true;
            EngineHost.RunFrames(2);
            Assert.Equal(new object[] { ApplicationCommand.DeleteTargetFromAlbum, ApplicationCommand.AddTarget2Album }, _heard.Commands);
        }

        [Fact]
        public void WithoutRecordingSupportTheToggleIsOffAndNothingRecords()
        {
            // Set before Track, so the scene starts with recording unsupported.
            Everyplay.Supported = false;
            Track();

            Assert.False(Field<Toggle>(_hud, "_recordingToggle").interactable);
            _hud.ToggleRecordScreen();
            EngineHost.RunFrames(2);
            Assert.False(Everyplay.IsRecording);
        }

        [Fact]
        public void RecordingStopsByToggleOrMaxLengthShowsTheVideoMutesSceneAudioUntilDiscard()
        {
            Track();
            // An eVolumeManager on target A's content, with a child AudioSource at 0.6, lets the
            // test see the scene audio muted and restored.
            var content = GameObject.Find("ImageTarget A").transform.Find("Content").gameObject;
            content.AddComponent<eVolumeManager>();
            var audio = new GameObject("Music").AddComponent<AudioSource>();
            audio.transform.SetParent(content.transform);
            audio.volume = 0.6f;
            var toggle = Field<Toggle>(_hud, "_recordingToggle");
            var capture = View<Capture>();
            var player = Field<VideoPlayerViewModel>(capture, "_player").GetComponent<MediaPlayerCtrl>();

            toggle.isOn = true;
            EngineHost.RunFrames(10);
            Assert.True(Everyplay.IsRecording);
            Assert.InRange(Field<Image>(_hud, "_fill").fillAmount, 0.1f, 0.3f); // of recording.maxlength 0.9 s
            // Switching the toggle off stops the recording and opens Capture, with the saved video
            // loaded in its player and the scene audio at 0.
            toggle.isOn = false;
            RunUntil(() => capture.IsVisible);
            Assert.True(File.Exists(capture.Context.VideoPath));
            Assert.Equal("file://" + capture.Context.VideoPath, player.LoadedFile);
            Assert.Equal(0f, audio.volume);

            // Discarding closes Capture and puts the volume back to 0.6.
            capture.Discard();
            EngineHost.RunFrames(30);
            Assert.False(capture.IsVisible);
            Assert.Equal(0.6f, audio.volume);

            // Left running, the second recording stops at the maximum length: the toggle turns
            // itself off, the fill resets, and the video is the second session's file.
            toggle.isOn = true;
            RunUntil(() => capture.IsVisible);
            Assert.False(toggle.isOn);
            Assert.Equal(0f, Field<Image>(_hud, "_fill").fillAmount);
            Assert.EndsWith("session2/screens.mp4", capture.Context.VideoPath);
        }

        [Fact]
        public void ScreenshotShowsSavesAndIsSharedOnlyBySignedInUsersWhileTheServerIsUp()
        {
            Track();
            var capture = View<Capture>();
            var toast = View<Toast>();
            var mask = View<Mask>().Context;
            // masked becomes true if the mask is visible at any property change, so a brief
            // showing during the save is still caught.
            bool masked = false;
            ((INotifyPropertyChanged)mask).PropertyChanged += (s, e) => masked |= mask.IsVisible;

            _hud.CaptureScreen();
            RunUntil(() => capture.IsVisible);
            // The preview is 1920 high, while the saved PNG is 1080 wide.
            Assert.Equal(1920, Field<RawImage>(capture, "_preview").texture.height);

            capture.SaveScreenshotOrRecording();
            RunUntil(() => Field<Text>(toast, "_text").text == "Successfully saved to your device");
            Assert.True(masked);
            // Exactly one PNG must be in the persistent data folder, and it must decode.
            string saved = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.png"));
            var png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(saved)));
            Assert.Equal(1080, png.width);

            // Sharing while signed out only shows a toast; the test then signs in through the
            // SignIn view's fields.
            capture.ShareToWeibo();
            RunUntil(() => Field<Text>(toast, "_text").text == "You must log in first to upload video");
            Field<InputField>(View<SignIn>(), "_account").text = "demo";
            Field<InputField>(View<SignIn>(), "_password").text = "demo1234";
            View<SignIn>().SendSignIn();
            RunUntil(() => _root.Context.SignedIn);

            capture.ShareToWeChatTimeline();
            System.Func<string[]> shares = () => EngineHost.AndroidCalls.FindAll(c => c.Contains(".share(")).ToArray();
            RunUntil(() => shares().Length > 0);
            // The single upload holds the saved file's bytes, and the Android share call gets the
            // server's shared URL for the uploaded name.
            var upload = Assert.Single(Server.Uploads);
            Assert.Equal(File.ReadAllBytes(saved), upload.Data);
            Assert.Equal("com.ixvalin.libeyesar.UMeng.instance.share(wechat.timeline, " + Server.BaseUrl + "shared/1/" + upload.Name + ")", shares()[0]);

            // With the server stopped, the upload fails with a toast and no second share call is
            // made.
            Server.Stop();
            capture.ShareToWeChatSession();
            RunUntil(() => Field<Text>(toast, "_text").text == "Failed to upload video");
            Assert.Single(shares());
        }
    }
}

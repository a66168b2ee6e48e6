/*
 * Runs Cloud recognition through the main scene and its vuforia_cloud scene. The constructor
 * writes the server's files: a poster image, an audio and a video file, the poster's album list
 * and three album scenes, one of which names a bundle that is never written. Scan starts the
 * player with optional config pairs and starts tracking once Vuforia is idle and the camera is
 * running. It also stores the CloudRecoViewModel in _reco, which every later step reads, so Scan
 * comes first in each test. Recognise has VuforiaHost put a named target in view and waits on both
 * the loading indicator and _reco's TargetState. The tests then inspect the built hierarchy, the
 * TargetTracked HUD, the bookmark rows and the toasts.
 */
using System.IO;
using System.Linq;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.View;
using Ixvalin.Tests.Networking;
using Ixvalin.Tests.Start;
using TouchScript;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using Row = Ixvalin.ComponentModel.View.Bookmark;

namespace Ixvalin.Tests.Cloud
{
    // Cloud mode (the default) through the player's main scene and its vuforia_cloud scene: the host puts the
    // player's cloud targets in view; the server stand-in holds the images and the poster's albums (a TwoD scene,
    // a bundle scene, one whose bundle is missing) with their content.
    public class CloudRecoTests : StartTest
    {
        /// <summary>
        /// The scene's CloudRecoViewModel, found in Scan and null until then.
        /// </summary>
        private CloudRecoViewModel _reco;

        public CloudRecoTests()
        {
            // The images and cloud folders are created before any file is written into them, since
            // Write does not create folders.
            Server.DataFolder = Path.Combine(DataFolder, "server");
            Directory.CreateDirectory(Path.Combine(Server.DataFolder, "images"));
            Directory.CreateDirectory(Path.Combine(Server.DataFolder, "cloud"));
            // The TwoD test expects the Image element's texture from this file to be 2 pixels
            // wide.
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "images", "poster.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 2, 0, 0, 0, 1 });
            // Source of the scene's Audio element. The tests only check that a clip got assigned.
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "cloud", "sound.wav"), DownloaderTests.Wav(8000, 800));
            // Source of the Video element. Only the presence of a VideoPlayer is checked, not
            // playback.
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "cloud", "clip.mp4"), new byte[16]);
            // The album order Tour, Model, Broken is the order the HUD lists them and the index
            // Switch is called on. The first, Tour, is what a recognised poster loads.
            Write("cloud/poster.json", @"[
  { ""Name"": ""Tour"", ""Icon"": ""images/poster.png"", ""User"": { ""Name"": ""demo"" }, ""Scene"": ""cloud/tour.json"" },
  { ""Name"": ""Model"", ""Icon"": ""images/poster.png"", ""User"": { ""Name"": ""demo"" }, ""Scene"": ""cloud/model.json"" },
  { ""Name"": ""Broken"", ""Icon"": ""images/poster.png"", ""User"": { ""Name"": ""demo"" }, ""Scene"": ""cloud/broken.json"" } ]");
            // Each of the four elements becomes a named child under the target's "TwoD" object;
            // for example, the Text element's label is found at "Text/Text".
            Write("cloud/tour.json", @"{ ""category"": ""TwoD"", ""width"": 100, ""height"": 100, ""elements"": [
  { ""type"": ""Image"", ""source"": ""images/poster.png"" }, { ""type"": ""Text"", ""text"": ""Hello"" },
  { ""type"": ""Audio"", ""source"": ""cloud/sound.wav"" }, { ""type"": ""Video"", ""source"": ""cloud/clip.mp4"" } ] }");
            Write("cloud/model.json", @"{ ""category"": ""Unity"", ""assetbundle"": ""cloud/model.bundle"" }");
            // missing.bundle is never written, so switching to the Broken album ends in a failed
            // download.
            Write("cloud/broken.json", @"{ ""category"": ""Unity"", ""assetbundle"": ""cloud/missing.bundle"" }");
            // The bundle file describes one scene whose Model object is what appears under the
            // target after switching to the Model album.
            Write("cloud/model.bundle", @"{ ""scenes"": { ""Assets/Model.unity"": [ { ""name"": ""Model"", ""tag"": ""Player"" } ] } }");
        }

        /// <summary>
        /// Paths are relative to the server's data folder, and their folder must already exist.
        /// </summary>
        private void Write(string path, string text)
        {
            File.WriteAllText(Path.Combine(Server.DataFolder, path), text);
        }

        /// <summary>
        /// Read afresh on each use from Vuforia's object tracker, so it reflects the current
        /// recognition state.
        /// </summary>
        private static TargetFinder Finder => TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder;

        private static T View<T>() where T : Component => Object.FindObjectOfType<T>();

        private static string Toast => Field<Text>(View<Toast>(), "_text").text;

        private static TargetTracked Hud => View<TargetTracked>();

        /// <summary>
        /// GetComponentsInChildren without includeInactive counts only active rows.
        /// </summary>
        private static Row[] Rows => Field<LayoutGroup>(View<BookmarkList>(), "_list").GetComponentsInChildren<Row>();

        // The player's start until Home, then a tap on Home starts scanning (the TargetFinder's init first).
        private void Scan(params (string, object)[] config)
        {
            var root = Play(config);
            // The tap waits until Vuforia reports Idle and the camera is running.
            RunUntil(() => root.Context.VuforiaState == VuforiaState.Idle && CameraDevice.Instance.IsActive());
            _reco = View<CloudRecoViewModel>();
            View<Home>().StartTrack();
        }

        private void SignIn()
        {
            var view = View<SignIn>();
            Field<InputField>(view, "_account").text = "demo";
            Field<InputField>(view, "_password").text = "demo1234";
            view.SendSignIn();
            // The recognition tests that check the bookmark toggle rely on this row existing
            // before the target is seen.
            RunUntil(() => Rows.Length == 1); // the poster, bookmarked on the server
        }

        // The host puts the target in view; the loading indicator shows on it until its state is the given one.
        private Transform Recognise(string name, TargetState state)
        {
            bool loading = false;
            VuforiaHost.InView(name);
            // `loading |=` evaluates the find on every frame and latches true once a ProgressPie
            // has shown under the target. The wait therefore proves the indicator appeared, even
            // if it is gone by the time the state matches.
            RunUntil(() => (loading |= GameObject.Find(name)?.GetComponentInChildren<ProgressPie>() != null) && _reco.TargetState == state);
            // GameObject.Find only returns active objects, so the target must still be active once
            // the state is reached.
            return GameObject.Find(name).transform;
        }

        [Fact]
        public void RecognisedTargetLoadsThenShowsItsFirstAlbumsSceneWithTheAlbumListAndBookmarkFlag()
        {
            Scan();
            SignIn();
            Transform target = Recognise("poster", TargetState.Loaded);

            Transform scene = target.Find("TwoD");
            Assert.Equal(2, scene.Find("Image").GetComponent<RawImage>().texture.width);
            Assert.Equal("Hello", scene.Find("Text/Text").GetComponent<Text>().text);
            Assert.NotNull(scene.GetComponentInChildren<AudioSource>().clip);
            Assert.NotNull(scene.GetComponentInChildren<VideoPlayer>());
            // The trackable the view model holds is the target's own LocalTrackableViewModel.
            Assert.Same(target.GetComponent<LocalTrackableViewModel>(), _reco.CurrentTrackable);
            // The flag is on because the sign-in above left the poster bookmarked on the server.
            RunUntil(() => Hud.IsVisible && Field<Toggle>(Hud, "_bookmarkToggle").isOn);
            Assert.Equal(new[] { "Tour", "Model", "Broken" }, Field<LayoutGroup>(Hud, "_group").GetComponentsInChildren<Album>().Select(a => a.Context.Album.Name));
            Assert.Equal("Tour", Hud.Context.CurrentAlbum.Name);
            // Recognition is stopped while a target's content is shown.
            Assert.False(Finder.IsRecognizing);
        }

        [Fact]
        public void SwitchAlbumReplacesTheSceneWithTheBundleSceneOfTheChosenAlbumOrToastsAFailedDownload()
        {
            Scan();
            Transform target = Recognise("poster", TargetState.Loaded);

            // Index 1 in the album order is Model. Both conditions are waited on because
            // TargetState may still read Loaded from the first album.
            Field<LayoutGroup>(Hud, "_group").GetComponentsInChildren<Album>()[1].Switch();
            RunUntil(() => _reco.TargetState == TargetState.Loaded && target.Find("Model"));

            // The bundle's Model object carries a UnitySceneViewModel, and the TwoD scene is gone.
            Assert.NotNull(target.Find("Model").GetComponent<UnitySceneViewModel>());
            Assert.Null(target.Find("TwoD"));
            Assert.Equal("Model", Hud.Context.CurrentAlbum.Name);

            // Index 2 is Broken, whose bundle is missing: the state goes to Error with a toast,
            // and the Model scene is removed.
            Field<LayoutGroup>(Hud, "_group").GetComponentsInChildren<Album>()[2].Switch();
            RunUntil(() => _reco.TargetState == TargetState.Error && Toast == "Failed to download resources");
            Assert.Null(target.Find("Model"));
        }

        [Fact]
        public void DraggedSceneIsResetToItsPoseOnTheTargetInFrontOfTheCamera()
        {
            Scan();
            Transform target = Recognise("poster", TargetState.Loaded), scene = target.Find("TwoD");
            EngineHost.RunFrames(1); // the scene's view model starts
            Vector3 position = scene.position;
            Quaternion rotation = scene.rotation;
            // The scene starts at the target's position, in front of the camera, where the
            // viewport z is positive.
            Assert.Equal(target.position, position);
            Assert.True(Camera.main.WorldToViewportPoint(position).z > 0);

            // The move must turn the scene by more than 10 degrees so the reset has something to
            // undo.
            TouchManager.Move((new Vector2(540, 900), new Vector2(740, 900)));
            Assert.True(Quaternion.Angle(rotation, scene.rotation) > 10f);
            Hud.ResetTarget();
            // Thirty frames let the scene return. The position must match exactly and the rotation
            // within 0.1 degrees.
            EngineHost.RunFrames(30);
            Assert.Equal(position, scene.position);
            Assert.True(Quaternion.Angle(rotation, scene.rotation) < 0.1f);
        }

        [Fact]
        public void BookmarkFlagRemovesAndAddsTheImagesBookmarkAndARowPreviewsItsContentUntilClosed()
        {
            Scan();
            SignIn();
            Recognise("poster", TargetState.Loaded);
            var flag = Field<Toggle>(Hud, "_bookmarkToggle");
            RunUntil(() => flag.isOn);

            // Clearing the flag removes the poster's bookmark and its row. Setting it again adds
            // the row back with the title Poster.
            flag.isOn = false;
            RunUntil(() => Rows.Length == 0);
            flag.isOn = true;
            RunUntil(() => Rows.Length == 1 && Field<Text>(Rows[0], "_title").text == "Poster");

            // Once the target is gone, StopTrack leads back to Home, where the list's row can
            // still be tapped.
            VuforiaHost.OutOfView("poster");
            RunUntil(() => !GameObject.Find("poster"));
            View<TargetTracking>().StopTrack();
            RunUntil(() => View<Home>().IsVisible);

            // The preview loads the bookmark's content with no target in view. IsPreview is set,
            // Vuforia reads Lost, and the TwoD scene with its image hangs under CurrentTrackable.
            Rows[0].Preview();
            RunUntil(() => _reco.TargetState == TargetState.Loaded && _reco.CurrentTrackable);
            Assert.True(_reco.IsPreview);
            Assert.Equal(VuforiaState.Lost, _reco.VuforiaState);
            Assert.NotNull(_reco.CurrentTrackable.transform.Find("TwoD/Image"));
            Assert.True(Hud.IsVisible);

            // Closing ends the preview and returns to the bookmark list, with Vuforia back to
            // Idle.
            Hud.CloseTarget();
            RunUntil(() => View<BookmarkList>().IsVisible && !_reco.IsPreview); // back in the list
            Assert.Equal(VuforiaState.Idle, _reco.VuforiaState);
            Assert.False(GameObject.Find("Poster"));
        }

        [Fact]
        public void UnknownTargetToastsOverdrawnImageOpensThePopupServerDownToastsEachHeldUntilOutOfView()
        {
            Scan();
            // An unrecognised target ends in Error with a toast. Recognition only resumes once
            // that target is out of view.
            Recognise("stranger", TargetState.Error);
            RunUntil(() => Toast == "Target image does not exist");
            VuforiaHost.OutOfView("stranger");
            RunUntil(() => Finder.IsRecognizing && !GameObject.Find("stranger"));

            // This target's failure opens the popup instead of a toast, with the balance message
            // as its title.
            Recognise("flyer", TargetState.Error);
            RunUntil(() => View<Popup>().IsVisible);
            Assert.Equal("Target image's transaction balance has exceeded", Field<Text>(View<Popup>(), "_confirmTitle").text);
            VuforiaHost.OutOfView("flyer");
            RunUntil(() => Finder.IsRecognizing);

            // With the server stopped, even the known poster fails, with the match-request toast.
            Server.Stop();
            Recognise("poster", TargetState.Error);
            RunUntil(() => Toast == "Failed to request a match");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LostTargetsContentMovesToTheOverlayPoseOrNonPersistentIsDisposedAndScanningResumes(bool persistent)
        {
            // The config pair sets whether a lost target's content stays shown.
            Scan(("vuforia.target.persistent", persistent));
            Transform target = Recognise("poster", TargetState.Loaded);
            // The target is moved off its spot so the persistent case shows the content taking a
            // pose set by the camera rather than by the target.
            target.position = new Vector3(0, -1, 5);

            VuforiaHost.OutOfView("poster");
            // Sixty frames let the lost handling finish.
            EngineHost.RunFrames(60);

            if (persistent)
            {
                Assert.Equal(VuforiaState.Lost, _reco.VuforiaState);
                // Persistent content sits 2 units ahead of the camera, at the overlay's 2D
                // position, while Vuforia reads Lost and recognition stays off.
                Assert.Equal(Camera.main.transform.TransformPoint(new Vector3(0, 0, 2)), target.Find("TwoD").position); // overlay.2d.position
                Assert.False(Finder.IsRecognizing);
            }
            else
            {
                // Non-persistent content is destroyed with its target, the state returns to
                // Tracking and the finder recognises again.
                Assert.False(GameObject.Find("poster"));
                Assert.Equal(TargetState.Destroyed, _reco.TargetState);
                Assert.Equal(VuforiaState.Tracking, _reco.VuforiaState);
                Assert.True(Finder.IsRecognizing);
            }
        }

        [Fact]
        public void TargetFinderInitAndUpdateErrorsToastTheirStateAndTheAccessKeysArePassedThrough()
        {
            // The init error is set before Scan so the first TargetFinder init fails, shows its
            // toast and leaves the view model uninitialised.
            VuforiaHost.CloudInitError = TargetFinder.InitState.INIT_ERROR_NO_NETWORK_CONNECTION;
            Scan(("vuforia.cloud.accesskey", "ACCESS"), ("vuforia.cloud.secretkey", "SECRET"));
            RunUntil(() => Toast == "No network connection");
            Assert.False(_reco.Initialized);

            // Clearing the error, then stopping and restarting tracking, runs the init again. This
            // time the configured access and secret keys reach the finder.
            VuforiaHost.CloudInitError = null;
            View<TargetTracking>().StopTrack();
            View<Home>().StartTrack();
            RunUntil(() => Finder.IsRecognizing);
            Assert.Equal(("ACCESS", "SECRET"), (Finder.AccessKey, Finder.SecretKey));

            // An update error during recognition shows its message and stops recognition.
            VuforiaHost.CloudUpdateError = TargetFinder.UpdateState.UPDATE_ERROR_AUTHORIZATION_FAILED;
            RunUntil(() => Toast == "The cloud recognition service access keys are incorrect or have expired");
            Assert.False(Finder.IsRecognizing);
        }
    }
}

/*
 * Drives audio, video and remote players through the frame loop. The constructor puts a two-second
 * WAV and a small MP4 on the test server, starts the player and adds a Target whose state the
 * tests set. Playback waits for the target to be Loaded, a single tap toggles pause and the play
 * sign, and a double tap on a remote player shows it full screen while the other players pause.
 * Taps are simulated touch swipes, and private view fields are read through Field.
 */
using System.IO;
using IxbeNix.Tween.Components;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Tests.Networking;
using Ixvalin.Tests.Start;
using TouchScript;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using PolicyWWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.Tests.Media
{
    // Media players under a target on the player's main scene: the Views/AudioPlayer and Views/VideoPlayer
    // prefabs as the Graphical elements place them, a RemotePlayer as a downloaded scene holds it, and the
    // FullScreenPlayer on the main scene's Canvas.
    public class MediaTests : StartTest
    {
        public class Target : TargetViewModel
        {
            /// <summary>
            /// The only way a test sets TargetState; marking the target Loaded is what releases
            /// playback.
            /// </summary>
            public void Set(TargetState state) { TargetState = state; }
        }

        private Target _target;

        public MediaTests()
        {
            Server.DataFolder = Path.Combine(DataFolder, "server");
            Directory.CreateDirectory(Server.DataFolder);
            // 16000 samples at 8000 Hz give 2 s, the clip length the audio test asserts.
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "clip.wav"), DownloaderTests.Wav(8000, 16000));
            // The video file holds 64 zero bytes; the tests check player state, textures and
            // progress, not decoded frames.
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "clip.mp4"), new byte[64]);
            Play();
            _target = Add<Target>("Target");
        }

        // A prefab instance under the target, as AudioElement and VideoElement place theirs.
        private T Prefab<T>(string name) where T : Component
        {
            var player = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Views/" + name));
            // worldPositionStays false keeps the prefab's local layout instead of converting it
            // into the target's space.
            player.transform.SetParent(_target.transform, false);
            return player.GetComponent<T>();
        }

        // A downloaded scene's RemotePlayer with its URL, under the target.
        private RemotePlayerViewModel Remote(string url)
        {
            // The scene is registered under the URL itself, so LoadScene and GetSceneByName take
            // the URL; _autoPlay is true, and the remote tests expect playback without calling
            // Load.
            EngineHost.AddScene(url, @"[ { ""name"": ""Player"", ""components"": [
  { ""type"": ""Ixvalin.ComponentModel.RemotePlayerViewModel"", ""fields"": { ""_url"": """ + url + @""", ""_autoPlay"": true } },
  ""Ixvalin.ComponentModel.View.RemotePlayer"" ] } ]");
            SceneManager.LoadScene(url, LoadSceneMode.Additive);
            // The scene has one root object, Player, so index 0 is it.
            GameObject player = SceneManager.GetSceneByName(url).GetRootGameObjects()[0];
            player.transform.SetParent(_target.transform, false);
            return player.GetComponent<RemotePlayerViewModel>();
        }

        private static void Tap(Component player)
        {
            // Start and end at the same point 0.05 s apart, so the gesture counts as a tap, not a
            // swipe.
            TouchManager.Swipe(player.gameObject, new Vector2(500, 900), new Vector2(500, 900), 0.05f);
        }

        // The play sign of a player view: shown (alpha 1) while paused.
        private static float PlaySign(View view)
        {
            // The tween's target is cast to CanvasGroup, and its alpha gives the sign's visible
            // state once the tween has had frames to finish.
            return ((CanvasGroup)Field<TweenComponent>(view, "_toggle").Target).alpha;
        }

        [Fact]
        public void AudioShowsItsTextAutoplaysOnLoadedTapTogglesPausedPauses()
        {
            var www = new PolicyWWW(Server.BaseUrl + "clip.wav", false);
            // GetAudioClip needs a finished download, so frames run until keepWaiting turns false.
            RunUntil(() => !www.keepWaiting);
            var view = Prefab<AudioPlayer>("AudioPlayer");
            var player = view.Context;
            player.Foreground = "Listen";
            player.ForegroundColor = Color.red;
            player.BackgroundColor = Color.yellow;
            player.Load(www.GetAudioClip(false, false, AudioType.WAV), true, false);
            var source = player.GetComponent<AudioSource>();
            EngineHost.RunFrames(2);
            Assert.Equal(2f, source.clip.length);
            Assert.Equal("Listen", Field<Text>(view, "_foreground").text);
            Assert.Equal(Color.red, Field<Text>(view, "_foreground").color);
            Assert.Equal(Color.yellow, view.GetComponent<RawImage>().color);
            // Nothing plays yet because the target has not reached Loaded.
            Assert.False(source.isPlaying);

            _target.Set(TargetState.Loaded);
            // Twenty frames give the play-sign tween time to finish before its alpha is compared
            // exactly.
            EngineHost.RunFrames(20);
            Assert.True(source.isPlaying);
            Assert.Equal(0f, PlaySign(view));

            Tap(view);
            EngineHost.RunFrames(20);
            Assert.False(source.isPlaying);
            Assert.Equal(1f, PlaySign(view));
            Tap(view);
            EngineHost.RunFrames(20);
            Assert.True(source.isPlaying);
            // A queued event arrives on the next frame, so two frames are enough for the pause to
            // apply.
            _target.QueueEvent(ApplicationEvent.Paused);
            EngineHost.RunFrames(2);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void VideoLoadPlaysTapTogglesUnloadClears()
        {
            var view = Prefab<VideoPlayer>("VideoPlayer");
            var player = view.Context;
            var video = player.GetComponent<MediaPlayerCtrl>();
            EngineHost.RunFrames(2);
            player.Load(Server.BaseUrl + "clip.mp4", true, false);
            _target.Set(TargetState.Loaded);
            EngineHost.RunFrames(30);
            Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, video.GetCurrentState());
            Assert.Same(video.GetVideoTexture(), player.Texture);
            Assert.InRange(player.Progress, 0.04f, 0.06f); // 0.5 s of 10
            Assert.Equal(0f, PlaySign(view));

            Tap(view);
            EngineHost.RunFrames(40); // a tap waits 0.3 s for a second one
            Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED, video.GetCurrentState());
            Assert.Equal(1f, PlaySign(view));

            // Unload acts at once: state and texture are checked without running a frame.
            player.Unload();
            Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY, video.GetCurrentState());
            Assert.Null(video.GetVideoTexture());
        }

        [Fact]
        public void RemotePlayerShowsLoadingWithPercentageCachesThenPlaysUnknownUrlFails()
        {
            var player = Remote(Server.BaseUrl + "clip.mp4");
            var view = player.GetComponent<RemotePlayer>();
            EngineHost.RunFrames(1);
            // One frame after the scene loads, the download is under way; the MediaPlayerCtrl is
            // added only when it has finished.
            Assert.True(player.IsLoading);
            RunUntil(() => player.GetComponent<MediaPlayerCtrl>() != null);
            var video = player.GetComponent<MediaPlayerCtrl>();
            Assert.False(player.IsLoading);
            Assert.Equal("100", Field<Text>(view, "_progressText").text.Trim()); // "100 %" less its sign
            // m_strFileName equals the cached file, so the video plays from the local copy rather
            // than the URL.
            Assert.True(PolicyWWW.GetCacheUrl(Server.BaseUrl + "clip.mp4", out string file));
            Assert.Equal(file, video.m_strFileName);
            Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, video.GetCurrentState());

            var missing = Remote(Server.BaseUrl + "missing.mp4");
            RunUntil(() => missing.Failed);
            Assert.False(missing.IsLoading);
            Assert.Null(missing.GetComponent<MediaPlayerCtrl>());
            var empty = Remote("");
            EngineHost.RunFrames(2);
            Assert.True(empty.Failed);
            Assert.Contains("Warning: Empty source url", Log);
        }

        [Fact]
        public void DoubleTapPlaysInFullScreenPausingTheOthersItsButtonTogglesTheSourceQuitHides()
        {
            var full = Object.FindObjectOfType<FullScreenPlayer>();
            var video = Prefab<VideoPlayerViewModel>("VideoPlayer");
            EngineHost.RunFrames(2);
            video.Load(Server.BaseUrl + "clip.mp4", true, false);
            var remote = Remote(Server.BaseUrl + "clip.mp4");
            RunUntil(() => remote.GetComponent<MediaPlayerCtrl>() != null);
            _target.Set(TargetState.Loaded);
            EngineHost.RunFrames(20);
            Assert.True(video.IsPlaying && remote.IsPlaying);
            Assert.False(full.IsVisible);

            // Two taps five frames apart must fall inside the double-tap wait; the 30 frames after
            // let the full-screen view appear.
            Tap(remote);
            EngineHost.RunFrames(5);
            Tap(remote);
            EngineHost.RunFrames(30);
            Assert.False(video.IsPlaying);
            Assert.True(remote.IsPlaying);
            Assert.True(full.IsVisible);
            Assert.Same(remote.GetComponent<MediaPlayerCtrl>().GetVideoTexture(), Field<RawImage>(full, "_videoTexture").texture);
            Assert.InRange(Field<Slider>(full, "_slider").value, 0.01f, 1f);
            // The slider mirrors the remote's progress; the InRange check above shows playback has
            // moved past the start.
            Assert.Equal(remote.Progress, Field<Slider>(full, "_slider").value);

            // TogglePlay acts on the source player: the remote's own MediaPlayerCtrl is what turns
            // PAUSED.
            full.TogglePlay();
            EngineHost.RunFrames(2);
            Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED, remote.GetComponent<MediaPlayerCtrl>().GetCurrentState());
            full.Close();
            EngineHost.RunFrames(30);
            Assert.False(full.IsVisible);
        }
    }
}

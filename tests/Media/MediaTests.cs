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
            public void Set(TargetState state) { TargetState = state; }
        }

        private Target _target;

        public MediaTests()
        {
            Server.DataFolder = Path.Combine(DataFolder, "server");
            Directory.CreateDirectory(Server.DataFolder);
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "clip.wav"), DownloaderTests.Wav(8000, 16000));
            File.WriteAllBytes(Path.Combine(Server.DataFolder, "clip.mp4"), new byte[64]);
            Play();
            _target = Add<Target>("Target");
        }

        // A prefab instance under the target, as AudioElement and VideoElement place theirs.
        private T Prefab<T>(string name) where T : Component
        {
            var player = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Views/" + name));
            player.transform.SetParent(_target.transform, false);
            return player.GetComponent<T>();
        }

        // A downloaded scene's RemotePlayer with its URL, under the target.
        private RemotePlayerViewModel Remote(string url)
        {
            EngineHost.AddScene("content", @"[ { ""name"": ""Player"", ""components"": [
  { ""type"": ""Ixvalin.ComponentModel.RemotePlayerViewModel"", ""fields"": { ""_url"": """ + url + @""", ""_autoPlay"": true } },
  ""Ixvalin.ComponentModel.View.RemotePlayer"" ] } ]");
            SceneManager.LoadScene("content", LoadSceneMode.Additive);
            GameObject player = SceneManager.GetSceneByName("content").GetRootGameObjects()[0];
            player.transform.SetParent(_target.transform, false);
            return player.GetComponent<RemotePlayerViewModel>();
        }

        private static void Tap(Component player)
        {
            TouchManager.Swipe(player.gameObject, new Vector2(500, 900), new Vector2(500, 900), 0.05f);
        }

        // The play sign of a player view: shown (alpha 1) while paused.
        private static float PlaySign(View view)
        {
            return ((CanvasGroup)Field<TweenComponent>(view, "_toggle").Target).alpha;
        }

        [Fact]
        public void AudioShowsItsTextAutoplaysOnLoadedTapTogglesPausedPauses()
        {
            var www = new PolicyWWW(Server.BaseUrl + "clip.wav", false);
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
            Assert.False(source.isPlaying);

            _target.Set(TargetState.Loaded);
            EngineHost.RunFrames(20);
            Assert.True(source.isPlaying, string.Join("\n", Log));
            Assert.Equal(0f, PlaySign(view));

            Tap(view);
            EngineHost.RunFrames(20);
            Assert.False(source.isPlaying);
            Assert.Equal(1f, PlaySign(view));
            Tap(view);
            EngineHost.RunFrames(20);
            Assert.True(source.isPlaying);
            _target.QueueEvent(ApplicationEvent.Paused);
            EngineHost.RunFrames(2);
            Assert.False(source.isPlaying);
        }
    }
}

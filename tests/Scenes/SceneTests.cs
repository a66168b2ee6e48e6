using System.IO;
using System.Reflection;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Graphical;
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
        private Root _root;
        private ImageTargetBehaviour _target;

        private void Started(params (string, object)[] config)
        {
            Server.DataFolder = Path.Combine(DataFolder, "server");
            Directory.CreateDirectory(Server.DataFolder);
            _root = Play(config);
            RunStartUp(_root);
            EngineHost.RunFrames(60); // Home shown (it resumes the camera at the end of its fade-in)
            _target = new GameObject("Target").AddComponent<ImageTargetBehaviour>();
            _target.transform.position = new Vector3(0, 0, 5);
            typeof(VuforiaViewModel).GetField("_vuforiaState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, VuforiaState.Tracked);
        }

        private void Raise(ApplicationEvent e, object data = null)
        {
            _root.Context.QueueEvent(e, data);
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

        [Fact]
        public void UnitySceneLoadsTheBundlesScenesAdoptsThePlayerRootsAndUnloads()
        {
            Started();
            File.WriteAllText(Path.Combine(Server.DataFolder, "content.bundle"), @"{ ""scenes"": {
  ""Assets/Content.unity"": [
    { ""name"": ""Show"", ""tag"": ""Player"", ""components"": [ { ""type"": ""PlayMakerFSM"", ""fields"": { ""_variables"": [ ""tracked=false"", ""paused=false"" ] } } ] },
    { ""name"": ""Gizmo"", ""tag"": ""EditorOnly"" } ],
  ""Assets/Extra.unity"": [ { ""name"": ""Plain"", ""tag"": ""Player"" } ] } }");

            Scene scene = Built(@"{ ""category"": ""Unity"", ""assetbundle"": """ + Server.BaseUrl + @"content.bundle"" }");
            EngineHost.RunFrames(2);

            Assert.True(scene.Success);
            Assert.Equal(1f, scene.Progress);
            Transform show = _target.transform.Find("Show");
            var fsm = show.GetComponent<PlayMakerFSM>();
            Assert.NotNull(show.GetComponent<UnityPlayMakerViewModel>());
            Assert.NotNull(_target.transform.Find("Plain").GetComponent<UnitySceneViewModel>());
            Assert.Null(GameObject.Find("Gizmo"));
            Assert.True(SceneManager.GetSceneByName("Extra").isLoaded);
            Assert.Equal("OnTracked", fsm.SentEvents[0]); // on Start, the target being tracked
            fsm.SentEvents.Clear();
            Raise(ApplicationEvent.TargetLost);
            Raise(ApplicationEvent.TargetTracked);
            Raise(ApplicationEvent.Paused);
            Raise(ApplicationEvent.Resumed);
            Assert.Equal(new[] { "OnLost", "OnTracked", "OnTrackingPaused", "OnTrackingResumed" }, fsm.SentEvents);
            Assert.True(fsm.FsmVariables.FindFsmBool("tracked").Value);

            scene.Unload();
            EngineHost.RunFrames(1);
            Assert.Equal(0, _target.transform.childCount);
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
            Assert.NotNull(_target.transform.Find("ThreeJs").GetComponent<ThreeJsSceneViewModel>());
            scene.Unload();
            EngineHost.RunFrames(1);
            Assert.Null(_target.transform.Find("ThreeJs"));
        }

        [Fact]
        public void DragRotatesPinchZoomsWhereAllowedResetAnimatesBackAndLostTrackedMoveToOverlayAndBack()
        {
            Started(("interaction.js.translate", false), ("overlay.js.position", "(0, 1, 3)"));
            Built(@"{ ""category"": ""ThreeJs"", ""json"": ""{}"" }");
            Transform scene = _target.transform.Find("ThreeJs");
            EngineHost.RunFrames(1);

            TouchManager.Move((new Vector2(100, 500), new Vector2(300, 500)));
            Assert.True(Quaternion.Angle(Quaternion.identity, scene.rotation) > 10f);
            TouchManager.Move((new Vector2(100, 500), new Vector2(50, 500)), (new Vector2(300, 500), new Vector2(350, 500)));
            Assert.True(scene.localScale.x > 1.1f);
            Assert.Equal(new Vector3(0, 0, 5), scene.position);

            _root.SendCommand(ApplicationCommand.ResetTarget);
            EngineHost.RunFrames(30);
            Assert.True(Quaternion.Angle(Quaternion.identity, scene.rotation) < 0.1f);
            Assert.Equal(1f, scene.localScale.x, 3);

            Raise(ApplicationEvent.TargetLost);
            Assert.Equal(Camera.main.transform.TransformPoint(new Vector3(0, 1, 3)), scene.position);
            Raise(ApplicationEvent.TargetTracked);
            Assert.Equal(new Vector3(0, 0, 5), scene.position);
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

            Raise(ApplicationEvent.DownloadSceneProgressChanged, 0.45f);
            Assert.True(view.IsVisible);
            Assert.Equal("45", Field<Text>(view, "_text").text.Trim()); // "P0" of the invariant culture is "45 %"
            view.Hide();
            EngineHost.RunFrames(30);
            Assert.False(view.IsVisible);
        }
    }
}

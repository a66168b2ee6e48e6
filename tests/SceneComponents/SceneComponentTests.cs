/*
 * Loads content scenes from JSON descriptions, in which each root and child names its components
 * and field values. The tests then advance the engine loop by simulated seconds and check what the
 * scene components did over time. Load, Find, Run and Shown are shared helpers: Load registers and
 * additively loads a scene named "content", and Find searches every object in that scene. Each
 * test therefore loads one description and reaches its objects by name. Timings in the asserts are
 * totals of the Run calls that came before.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Ixvalin.Tests.SceneComponents
{
    // The scene components as a content scene brings them: objects built by the loader from a scene description
    // with field values, then run on the engine loop.
    public class SceneComponentTests : EngineTest
    {
        /// <summary>
        /// Registers the description under the name "content", loads it on top of what is already
        /// open, and returns its first root object.
        /// </summary>
        private static GameObject Load(string description)
        {
            EngineHost.AddScene("content", description);
            SceneManager.LoadScene("content", LoadSceneMode.Additive);
            return SceneManager.GetSceneByName("content").GetRootGameObjects()[0];
        }

        /// <summary>
        /// Converts seconds to frames at 60 a second, rounding to the nearest frame. For example,
        /// 0.1 s gives 6 frames, 0.55 s gives 33, and 0.02 s gives 1.
        /// </summary>
        private static void Run(float seconds)
        {
            EngineHost.RunFrames((int)Math.Round(seconds * 60));
        }

        /// <summary>
        /// Checks both the renderer and the collider, so it may only be called on objects that have
        /// both components.
        /// </summary>
        private static bool Shown(GameObject go)
        {
            return go.GetComponent<Renderer>().enabled && go.GetComponent<Collider>().enabled;
        }

        private static GameObject Find(string name)
        {
            // Passing true to GetComponentsInChildren makes inactive objects findable too, such as
            // Extra, which starts inactive. First throws when no object has the name.
            return SceneManager.GetSceneByName("content").GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).First(t => t.name == name).gameObject;
        }

        [Fact]
        public void TargetPlayerPlaysListZeroOnStartThenJumpsLoopsStopsAndPlaysOnce()
        {
            // List 0 is Custom: after 1 s it jumps to loopIndex 1. List 1 loops every 0.6 s,
            // hiding the cube at 0.1 s and showing it at 0.4 s. List 2 runs once and clones Spark
            // at 0.1 s. The Model's clip has an event at 0.4 s that calls into eAnimationEvent.
            var player = Load("""
[ { "name": "Player", "tag": "Player", "components": [ "PlayTarget", { "type": "eTargetPlayer", "fields": { "actionList": [
    { "playMode": "Custom", "loopIndex": 1, "length": 1, "action": [ { "time": 0.25,
      "objectEnabled": [ { "objects": "Player/Cube", "enabledMode": "Renderer_ON" }, { "objects": "Player/Extra", "enabledMode": "Enabled_ON" } ],
      "monoScript": [ { "gameobject": "Player/Model", "monos": [ "Player/Model:eModelAnimation" ], "method": [ "Play" ], "monoMod": "Integer", "intParameters": 0 } ] } ] },
    { "playMode": "Loop", "length": 0.6, "action": [
      { "time": 0.1, "objectEnabled": [ { "objects": "Player/Cube", "enabledMode": "Renderer_OFF" } ] },
      { "time": 0.4, "objectEnabled": [ { "objects": "Player/Cube", "enabledMode": "Renderer_ON" } ] } ] },
    { "playMode": "Once", "length": 0.5, "action": [ { "time": 0.1, "objectEnabled": [ { "objects": "Player/Spark", "enabledMode": "Instantiate" } ] } ] } ] } } ],
  "children": [
    { "name": "Cube", "components": [ "MeshRenderer", "Collider" ] },
    { "name": "Extra", "active": false },
    { "name": "Spark" },
    { "name": "Model", "components": [
      { "type": "Animation", "fields": { "_clips": [ { "name": "Spin", "_length": 0.5, "_events": [ { "time": 0.4, "functionName": "PlayAnimationEvents", "intParameter": 0 } ] } ] } },
      { "type": "eModelAnimation", "fields": { "animationObject": "Player/Model", "animationClip": [ { "name": "Spin", "_length": 0.5 } ] } },
      { "type": "eAnimationEvent", "fields": { "events": [ { "objectEnabled": [ { "objects": "Player/Extra", "enabledMode": "Enabled_OFF" } ] } ] } } ] } ] } ]
""");
            GameObject cube = Find("Cube"), extra = Find("Extra");
            var target = player.GetComponent<eTargetPlayer>();

            Run(0.1f);
            Assert.False(Shown(cube)); // Start hides every renderer and collider
            // At 0.3 s in total, list 0's action at 0.25 s has run: the cube's renderer is on,
            // Extra is active, and Spin is playing.
            Run(0.2f);
            Assert.True(Shown(cube));
            Assert.True(extra.activeSelf);
            Assert.True(Find("Model").GetComponent<Animation>().IsPlaying("Spin"));
            // Spin started at 0.25 s, so its event at 0.4 s of the clip fires at 0.65 s. By 0.7 s
            // in total, Extra has been switched off again.
            Run(0.4f);
            Assert.False(extra.activeSelf); // the clip's event at 0.4 s ran eAnimationEvent's list 0

            Run(0.55f); // list 0 ended at 1 s and jumped to list 1 (Loop)
            // At 1.25 s, list 1 has run for 0.25 s, which is past its 0.1 s hide.
            Assert.Equal(1, target.currentActionIndex);
            Assert.False(Shown(cube));
            // 1.55 s in total is 0.55 s into the list, which is past the 0.4 s show. 1.85 s is
            // 0.25 s into the next 0.6 s round, which is past the hide again.
            Run(0.3f);
            Assert.True(Shown(cube));
            Run(0.3f);
            Assert.False(Shown(cube)); // its second round

            // Restarting list 1 and stopping it after 0.35 s leaves the cube hidden. This is after
            // the 0.1 s hide and before the 0.4 s show, and the further second proves the stopped
            // list no longer runs.
            target.Play(1);
            Run(0.35f);
            target.Stop();
            Assert.False(Shown(cube));
            Run(1f);
            Assert.False(Shown(cube));

            // A Once list of 0.5 s, given 1.5 s, would clone three times if it repeated. Exactly
            // one clone shows it ran a single time.
            target.Play(2);
            Run(1.5f);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Spark(Clone)");
        }

        [Fact]
        public void ButtonManagerOpensThreeDButtonsStaggeredAndAClickRunsTheirListsAlsoOfTwoDButtons()
        {
            // Menu is a 3D menu: uiPlaySpace 0.5 staggers the buttons' opening, and B1's click
            // calls Menu.CloseUI with no argument. Menu2D draws one GUI button at the screen
            // centre, 200 px wide, whose height is 0.05 of the screen height.
            Load("""
[ { "name": "Menu", "components": [ { "type": "eButtonManager", "fields": { "useUiMod": "Use3DUI", "uiPlayMod": "XYZ", "uiPlaySpeed": 10, "uiPlaySpace": 0.5 } } ],
  "children": [
    { "name": "B1", "components": [ "MeshRenderer", "Collider", "eButtonAnimation", { "type": "eButton", "fields": { "webUrl": "", "monoScript": [
      { "gameobject": "Menu", "monos": [ "Menu" ], "method": [ "CloseUI" ], "monoMod": "None" } ] } } ] },
    { "name": "B2", "components": [ "MeshRenderer", "Collider", "eButtonAnimation" ] } ] },
  { "name": "Menu2D", "components": [ { "type": "eButtonManager", "fields": { "uiSkin": { "skin": { "_customStyles": [ {} ] }, "button": [
    { "posX": 0.5, "posY": 0.5, "width": 200, "height": 0.05, "heightStyle": "UseScreenHeight", "pushMono": [
      { "gameobject": "Menu2D", "monos": [ "Menu2D" ], "method": [ "OnMenu" ], "monoMod": "Boolean", "boolParameters": true } ] } ] } } } ] } ]
""");
            var menu = Find("Menu").GetComponent<eButtonManager>();
            GameObject b1 = Find("B1"), b2 = Find("B2");
            // Before OpenUI, the 3D buttons start at zero scale with their renderers and colliders
            // off.
            Run(0.1f);
            Assert.Equal(Vector3.zero, b1.transform.localScale);
            Assert.False(Shown(b1));

            menu.OpenUI();
            Run(0.6f);
            Assert.True(Shown(b1));
            Assert.False(Shown(b2)); // half a second later
            // By 1.6 s after OpenUI, both staggered buttons have reached full scale.
            Run(1f);
            Assert.Equal(Vector3.one, b1.transform.localScale);
            Assert.Equal(Vector3.one, b2.transform.localScale);

            b1.GetComponent<eButton>().OnClick(); // its list: Menu.CloseUI
            Run(2f);
            Assert.Equal(Vector3.zero, b2.transform.localScale);
            Assert.False(Shown(b1) || Shown(b2));

            Find("Menu2D").GetComponent<eButtonManager>().OpenUI();
            Run(0.1f);
            // The rect implies a 1080 x 1920 screen. The height is 0.05 × 1920 = 96, and the rect
            // is centred on (540, 960), so x = 540 − 100 = 440 and y = 960 − 48 = 912.
            Assert.Equal(new Rect(440, 912, 200, 96), EngineHost.GUIButtons.Single());
            // Clicking the button's centre runs its pushMono list. Afterwards the manager draws no
            // GUI buttons.
            EngineHost.ClickGUI(new Vector2(540, 960)); // its list: Menu2D.OnMenu(true)
            Run(0.1f);
            Assert.Empty(EngineHost.GUIButtons);
        }

        [Fact]
        public void EffectsFadeFlipFollowFaceAnimateEmitAndEnd()
        {
            // Each child carries one effect component under test, with short times (0.3–0.5 s) so
            // that the whole sequence fits in under two seconds of frames. Ball, Sparks and
            // Field/Shield are the objects that other components point at by path.
            Load("""
[ { "name": "Fx", "children": [
    { "name": "Main Camera", "tag": "MainCamera", "components": [ "Camera" ] },
    { "name": "Board", "components": [ "eBillborad" ] },
    { "name": "Fader", "components": [ "MeshRenderer", { "type": "eFadeTween", "fields": { "inTime": 0.5, "outTime": 0.5 } } ] },
    { "name": "Fade", "components": [ "MeshRenderer", { "type": "ObjectFade", "fields": { "fadeInTime": 0.5 } } ] },
    { "name": "Skin", "components": [ "SkinnedMeshRenderer", { "type": "ObjectFade1", "fields": { "startTiime": 0.5 } } ] },
    { "name": "Gone", "components": [ "MeshRenderer", { "type": "ObjectDestroy", "fields": { "_isDestroy": true, "lastTime": 1, "fadeOut": true, "fadeTime": 0.5 } } ] },
    { "name": "Flip", "components": [ "MeshRenderer", { "type": "eFrameAnimation", "fields": { "_tex": [ { "name": "f1" }, { "name": "f2" }, { "name": "f3" } ] } } ] },
    { "name": "Model", "components": [
      { "type": "Animation", "fields": { "_clips": [ { "name": "Spin", "_length": 1 } ] } },
      { "type": "eModelAnimation", "fields": { "animationObject": "Fx/Model", "animationClip": [ { "name": "Spin", "_length": 1 } ] } } ] },
    { "name": "Ball" },
    { "name": "Shadow", "components": [ { "type": "eModelShadow", "fields": { "followTransform": "Fx/Ball" } } ] },
    { "name": "Sparks", "components": [ { "type": "ParticleSystem", "fields": { "_loop": true } } ] },
    { "name": "Smoke", "components": [ { "type": "ParticleSystem", "fields": { "_playOnAwake": false } },
      { "type": "ParticleCtrl", "fields": { "ppData": [ { "ps": "Fx/Smoke", "atCurrentTimeStop": 0.2, "curStatus": "Play" },
        { "ps": "Fx/Sparks", "atCurrentTimeStop": 0.5, "curStatus": "Stop" } ] } } ] },
    { "name": "Burst", "components": [ { "type": "ParticleSystem", "fields": { "_duration": 0.3 } }, "WFX_AutoDestructShuriken" ] },
    { "name": "Puff", "components": [ { "type": "ParticleSystem", "fields": { "_duration": 0.3 } }, { "type": "WFX_AutoDestructShuriken", "fields": { "OnlyDeactivate": true } } ] },
    { "name": "Field", "components": [ { "type": "Forcefield_Mobile", "fields": { "shield": "Fx/Field/Shield", "CollisionEnter": true } } ], "children": [
      { "name": "Shield", "components": [ "MeshRenderer", "MeshFilter" ] } ] } ] } ]
""");
            GameObject camera = Find("Main Camera"), board = Find("Board");
            // With the board at the origin and the camera on +X, facing the camera about Y gives a
            // yaw of 90°.
            camera.transform.position = new Vector3(10, 0, 0);
            Find("Ball").transform.position = new Vector3(3, 7, 4);
            Run(0.1f);
            Assert.Equal(90f, board.transform.eulerAngles.y, 0.5f); // faces the camera about Y only
            Assert.Equal(0f, board.transform.eulerAngles.x, 0.5f);
            // The shadow follows Ball's x and z but is held at height 0.
            Assert.Equal(new Vector3(3, 0, 4), Find("Shadow").transform.localPosition);
            Assert.True(Find("Sparks").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Find("Smoke").GetComponent<ParticleSystem>().isPlaying);

            Func<string, float> alpha = n => Find(n).GetComponent<Renderer>().material.color.a;
            // The fader starts fully transparent before FadeIn is called.
            Assert.Equal(0f, alpha("Fader"));
            var fader = Find("Fader").GetComponent<eFadeTween>();
            fader.FadeIn();
            var model = Find("Model").GetComponent<eModelAnimation>();
            model.Play(0);
            var flip = Find("Flip").GetComponent<eFrameAnimation>();
            flip.Play();
            Run(0.15f);
            Assert.Equal("f2", Find("Flip").GetComponent<Renderer>().material.mainTexture.name); // sorted f3, f2, f1; the first shown is the second
            // Pausing at 0.15 s must freeze the clip's time through the next 0.2 s. By then 0.45 s
            // have passed in total, past ParticleCtrl's 0.2 s start of Smoke.
            model.Pause();
            Run(0.2f);
            AnimationState spin = Find("Model").GetComponent<Animation>()["Spin"];
            Assert.Equal(0.15f, spin.time, 0.02f);
            Assert.True(Find("Smoke").GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal("f1", Find("Flip").GetComponent<Renderer>().material.mainTexture.name);
            // Continue resumes the clip from 0.15 s, so after 0.35 s it reads 0.5. Playback runs
            // the frame flip in reverse.
            model.Continue();
            flip.Playback();
            Run(0.35f);
            Assert.Equal(0.5f, spin.time, 0.02f);
            Assert.Equal("f3", Find("Flip").GetComponent<Renderer>().material.mainTexture.name);
            // Gone fades out over the 0.5 s before its lastTime of 1 s. At 0.8 s in total, alpha
            // is 1 − (0.8 − 0.5) / 0.5 = 0.4.
            Assert.Equal(0.4f, alpha("Gone"), 0.05f);
            Assert.Equal(1f, alpha("Fader"));
            // At 0.8 s, ParticleCtrl's 0.5 s stop of Sparks has run. Puff's 0.3 s system has
            // finished, and with OnlyDeactivate set it was deactivated rather than destroyed.
            Assert.False(Find("Sparks").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Find("Puff").activeSelf);
            Assert.Equal(1f, alpha("Fade"));
            Assert.False(Find("Skin").GetComponent<Renderer>().enabled);

            // PlayBack runs Spin backward from its 1 s end. About 0.62 s later it reads 1 − 0.62 ≈
            // 0.38.
            model.PlayBack(0);
            fader.FadeOut();
            Find("Fade").GetComponent<ObjectFade>().FadeOut();
            Run(0.1f);
            Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(Vector4.zero, Find("Shield").GetComponent<Renderer>().material.GetVector("_Pos_" + i))); // no hit before a collision
            EngineHost.Collide(Find("Field"), new Vector3(1, 2, 3));
            Run(0.02f);
            // A collision at (1, 2, 3) must land in one of the six _Pos_ slots, with w near 1
            // right after the hit.
            Assert.Contains(Enumerable.Range(0, 6), i => Find("Shield").GetComponent<Renderer>().material.GetVector("_Pos_" + i) is var p && p.x == 1 && p.y == 2 && p.z == 3 && p.w > 0.9f);
            Run(0.5f);
            Assert.Equal(0.38f, spin.time, 0.03f); // back from its end
            Assert.False(Find("Fade").GetComponent<Renderer>().enabled);
            Assert.Equal(0f, alpha("Fader"));
            // By about 1.4 s, Gone has passed its lastTime and been destroyed, and Burst was
            // destroyed once its 0.3 s system ended.
            Assert.Null(GameObject.Find("Gone"));
            Assert.Null(GameObject.Find("Burst"));
            fader.FadeOut();
            Run(0.2f);
            fader.FadeIn(); // before the fade-out ends
            Run(0.4f);
            // 0.8 matches 0.4 s of the 0.5 s fade-in counted from alpha 0.
            Assert.Equal(0.8f, alpha("Fader"), 0.05f);
        }

        [Fact]
        public void MediaHelpersDriveTheAudioSourceShowTheVideoLateAndSeekInFullScreen()
        {
            // Sound gets a 2 s mono clip: 88200 samples at 44100 Hz. Video shows a clip through
            // eShowVideoPlayer, and Full wires FullVideoCtrl to its player, slider, control panel
            // and time text by path.
            Load("""
[ { "name": "Media", "children": [
    { "name": "Sound", "components": [ { "type": "eAudioPlayer", "fields": { "audioClip": { "name": "beep", "_samples": 88200, "_channels": 1, "_frequency": 44100 } } } ] },
    { "name": "Video", "components": [ "MeshRenderer", "MediaPlayerCtrl", "eShowVideoPlayer" ] },
    { "name": "Full", "components": [ { "type": "FullVideoCtrl", "fields": { "mpc": "Media/Full/Element", "progress": "Media/Full/Bar", "ctrlUI": "Media/Full/Ctrl", "time": "Media/Full/Time" } } ], "children": [
      { "name": "Element", "components": [ "MediaPlayerCtrl" ] },
      { "name": "Bar", "components": [ "UnityEngine.UI.Slider" ] },
      { "name": "Ctrl", "active": false },
      { "name": "Time", "components": [ "UnityEngine.UI.Text" ] } ] } ] } ]
""");
            var audio = Find("Sound").GetComponent<eAudioPlayer>();
            var source = Find("Sound").GetComponent<AudioSource>();
            Run(0.1f);
            Assert.Equal("beep", source.clip.name);
            Assert.False(source.isPlaying); // autoPlay off
            audio.SetLoop(true);
            audio.Play();
            Run(0.5f);
            Assert.True(source.isPlaying && source.loop);
            // Pausing keeps the position, about 0.5 s after half a second of play. Stop, even
            // straight after Play, resets the time to 0.
            audio.Pause();
            Run(0.5f);
            Assert.False(source.isPlaying);
            Assert.Equal(0.5f, source.time, 0.05f);
            audio.Play();
            audio.Stop();
            Assert.Equal(0f, source.time);

            var video = Find("Video").GetComponent<MediaPlayerCtrl>();
            video.Load("http://127.0.0.1/clip.mp4");
            // Between 1.9 s and 2.1 s after Load, the renderer goes from off to on.
            Run(1.9f);
            Assert.False(Find("Video").GetComponent<Renderer>().enabled); // hides the first frames
            Run(0.2f);
            Assert.True(Find("Video").GetComponent<Renderer>().enabled);

            var full = Find("Full").GetComponent<FullVideoCtrl>();
            var element = Find("Element").GetComponent<MediaPlayerCtrl>();
            element.m_bFullScreen = true;
            element.Load("http://127.0.0.1/clip.mp4");
            // A touch that begins on screen reveals the full-screen controls (Ctrl starts
            // inactive). The slider takes its maximum from the duration.
            EngineHost.SetTouches(TouchPhase.Began);
            Run(1f);
            var bar = Find("Bar").GetComponent<UnityEngine.UI.Slider>();
            Assert.True(Find("Ctrl").activeSelf);
            Assert.Equal(MediaPlayerCtrl.Duration, bar.maxValue);
            Assert.Equal("0:10", Find("Time").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(element.GetSeekPosition(), bar.value, 20f); // follows the position
            // OnUserContrlDown stops the slider from following playback, so the value set next is
            // kept until OnSliderChanged seeks to it.
            full.OnUserContrlDown();
            bar.value = 6000;
            Run(0.1f);
            full.OnSliderChanged();
            EngineHost.SetTouches();
            Run(0.1f);
            // After seeking to 6000, the bar has moved about 100 over the next 0.1 s of play.
            Assert.Equal(6100f, bar.value, 20f);
            // Leaving full screen clears the player's full-screen flag.
            full.OnQuitFullScreen();
            Assert.False(element.m_bFullScreen);
        }

        [Fact]
        public void TimelineInstantiatesAtTheGivenSpotSendsBooleansAndAnUnknownListStopsIt()
        {
            // A single 0.5 s Loop list clones Spark at the position of Spot. It also calls
            // SetLoop(true) on Sound's eAudioPlayer, passing the boolean parameter.
            var player = Load("""
[ { "name": "Player", "components": [ { "type": "eTargetPlayer", "fields": { "actionList": [ { "playMode": "Loop", "length": 0.5, "action": [ { "time": 0.1,
    "objectEnabled": [ { "objects": "Player/Spark", "enabledMode": "Instantiate", "enabledPos": "Player/Spot" } ],
    "monoScript": [ { "gameobject": "Player/Sound", "monos": [ "Player/Sound" ], "method": [ "SetLoop" ], "monoMod": "Boolean", "boolParameters": true } ] } ] } ] } } ],
  "children": [ { "name": "Spark" }, { "name": "Spot" }, { "name": "Sound", "components": [ "eAudioPlayer" ] } ] } ]
""");
            Find("Spot").transform.position = new Vector3(1, 2, 3);
            var target = player.GetComponent<eTargetPlayer>();
            target.Play(0);
            Run(0.2f);
            Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("Spark(Clone)").transform.position);
            Assert.True(Find("Sound").GetComponent<AudioSource>().loop);

            // Given a second, the running loop would have cloned Spark twice more, so a single
            // clone means it stopped.
            target.Play(3); // no such list: the running one stops and nothing starts
            Run(1f);
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Spark(Clone)");
        }
    }
}

using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Graphical;
using Newtonsoft.Json.Linq;
using TouchScript;
using UnityEngine;
using UnityEngine.UI;
using WWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.Player
{
    // Host actions (--at S ACTION) for a scene on the tracked target; scene: stands in for the recognition that builds
    // one (cloud and remote recognition build theirs; a local target holds none):
    //   place:X,Y,Z      puts the current target at that world position (where the camera sees it)
    //   scene:PATH       builds the scene JSON at the server's PATH on the current target, then prints it
    //   unload:          unloads that scene
    //   touch:X,Y>X,Y    one finger moved on the screen; two fingers: X,Y>X,Y+X,Y>X,Y
    //   tap-scene:PATH   taps the object at PATH under the target
    //   command:NAME     sends that ApplicationCommand (e.g. ResetTarget) as the view with its button would
    //   pose:            prints the pose of the scene's root
    //   tree:            prints the current target's tree (as after scene:)
    public static class SceneActions
    {
        private static Scene s_scene;

        /// <summary>
        /// Returns false for a verb it doesn't know, so the caller can report it; touch and pose
        /// leave the switch to print the scene root's pose.
        /// </summary>
        public static bool Run(string verb, string arg)
        {
            switch (verb)
            {
                case "scene":
                    // The build runs on the target's own coroutines, so it stops if that object is
                    // disabled or destroyed.
                    var target = UnityEngine.Object.FindObjectOfType<TargetViewModel>().CurrentTrackable;
                    target.StartCoroutine(Build(target, arg));
                    return true;
                case "place":
                    // Needs three invariant-culture numbers, e.g. "0,0.5,-2"; values past the
                    // third are ignored.
                    float[] p = arg.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    UnityEngine.Object.FindObjectOfType<TargetViewModel>().CurrentTrackable.transform.position = new Vector3(p[0], p[1], p[2]);
                    return true;
                // Only scene: sets s_scene; before one has been parsed it is null.
                case "unload": s_scene.Unload(); return true;
                // '+' separates fingers and '>' splits each finger's start from its end:
                // "100,200>300,200+500,200>300,200" pinches two fingers to 300,200.
                case "touch": TouchManager.Move(arg.Split('+').Select(f => (Point(f.Split('>')[0]), Point(f.Split('>')[1]))).ToArray()); break;
                // With the same start and end over 0.05 s, the swipe is a tap; PATH is relative to
                // the target.
                case "tap-scene": TouchManager.Swipe(Target().Find(arg).gameObject, new Vector2(540, 900), new Vector2(540, 900), 0.05f); return true;
                // Enum.Parse is case-sensitive here and throws on a name that ApplicationCommand
                // lacks.
                case "command": UnityEngine.Object.FindObjectOfType<Root>().SendCommand((ApplicationCommand)Enum.Parse(typeof(ApplicationCommand), arg)); return true;
                case "pose": break;
                case "tree": Print(Target(), "  "); return true;
                default: return false;
            }
            // Only the first active SceneViewModel in the target's hierarchy counts, the target
            // itself included.
            var root = Target().GetComponentsInChildren<SceneViewModel>().FirstOrDefault()?.transform;
            Console.WriteLine(root ? "player: scene root " + root.name + " at " + root.position + ", rotation " + root.eulerAngles + ", scale " + root.localScale : "player: no scene");
            return true;
        }

        private static Transform Target()
        {
            return UnityEngine.Object.FindObjectOfType<TargetViewModel>().CurrentTrackable.transform;
        }

        private static Vector2 Point(string xy)
        {
            string[] v = xy.Split(',');
            return new Vector2(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture));
        }

        private static IEnumerator Build(MonoBehaviour target, string path)
        {
            var www = new WWW(WWW.ResolveUrl(path), false);
            yield return www;
            // s_scene is set before the scene finishes, so unload: during a build reaches it.
            s_scene = SceneFactory.Build(JToken.Parse(www.text), target);
            yield return s_scene;
            Console.WriteLine("player: scene " + s_scene.Category + " built on " + target.name + ": Success " + s_scene.Success + ", progress " + s_scene.Progress);
            Print(target.transform, "  ");
        }

        // Names, view models, placed rectangles, textures, texts and media of the target's tree.
        private static void Print(Transform node, string indent)
        {
            var line = indent + node.name + " [" + string.Join(" ", node.GetComponents<MonoBehaviour>().Select(c => c.GetType().Name)) + "]";
            // Position and size are printed only for rects placed directly under a Canvas.
            if (node is RectTransform rect && node.parent && node.parent.GetComponent<Canvas>())
            {
                line += " at " + rect.localPosition + " size " + rect.sizeDelta;
            }
            if (node.GetComponent<RawImage>() is RawImage image && image.texture)
            {
                line += " texture " + image.texture.width + "x" + image.texture.height + " color " + image.color;
            }
            if (node.GetComponent<Text>() is Text text)
            {
                line += " \"" + text.text + "\" size " + text.fontSize + " color " + text.color;
            }
            if (node.GetComponent<AudioSource>() is AudioSource audio && audio.clip)
            {
                line += " clip " + audio.clip.length + " s" + (audio.isPlaying ? " playing" : "");
            }
            if (node.GetComponent<Renderer>() is Renderer renderer)
            {
                // Alpha is printed with two decimals in the invariant culture, e.g. 0.5 prints
                // 0.50.
                line += (renderer.enabled ? " shown" : " hidden") + " alpha " + renderer.sharedMaterial.color.a.ToString("0.00", CultureInfo.InvariantCulture) + " scale " + node.localScale;
            }
            if (node.GetComponent<ParticleSystem>() is ParticleSystem particles)
            {
                line += particles.isPlaying ? " emitting" : " not emitting";
            }
            if (node.GetComponent<PlayMakerFSM>() is PlayMakerFSM fsm)
            {
                line += " events " + string.Join(",", fsm.SentEvents);
            }
            if (node.GetComponent<MediaPlayerCtrl>() is MediaPlayerCtrl video)
            {
                line += " video " + video.LoadedFile;
            }
            Console.WriteLine(line);
            // Depth-first, with two more spaces of indent per level.
            foreach (Transform child in node)
            {
                Print(child, indent + "  ");
            }
        }
    }
}

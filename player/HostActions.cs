/*
 * Actions wait in one list that stays sorted by time. Program fills it through Add while it reads
 * the command line, then calls Run after every frame with that frame's run time. Run takes each
 * due action off the front, prints it, and then dispatches on the text before the first colon.
 * Find and Matches turn an object argument into an active object. Call and Context use reflection
 * on that object's components, and Show walks its hierarchy down to the leaves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.View;
using TouchScript;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace Ixvalin.Player
{
    // The host's input during a run (--at S ACTION): what the camera sees (view:NAME, unview:NAME, VuforiaHost) and
    // the user's taps and button presses on the main scene's Canvas (tap:PATH, press:PATH, toggle:PATH, type:PATH=TEXT). Each action (or state:) is
    // printed with the state the app has reached before it. A click on a tile that a prefab built (no Button there) is
    // call:OBJECT.METHOD, the view's public method (OBJECT: a name or path of an active object, "#N" the Nth of them);
    // show:OBJECT prints the object's tree (hidden ones, Text contents, RawImage sizes, a view's view-model values).
    public static class HostActions
    {
        /// <summary>
        /// Sorted by At ascending, so Run only ever has to look at the first entry.
        /// </summary>
        private static readonly List<(double At, string Action)> s_actions = new List<(double, string)>();

        public static bool Add(string seconds, string action)
        {
            // A time that is not an invariant-culture number, or an action with no colon, is
            // refused. The colon check is what lets Run use IndexOf(':') without testing it. A
            // false return makes Program's --at case fail, so the usage line is printed.
            if (!double.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out double at) || !action.Contains(':'))
            {
                return false;
            }
            s_actions.Add((at, action));
            // List.Sort is not stable, so two actions with the same time may not keep their
            // command-line order.
            s_actions.Sort((a, b) => a.At.CompareTo(b.At));
            return true;
        }

        // Runs the actions due by this time of the run.
        public static void Run(double now)
        {
            // With 1/60 s frames, an action at 0.5 s runs on about frame 30, the first frame whose
            // time reaches it. Several actions due by the same frame all run in that frame.
            while (s_actions.Count > 0 && s_actions[0].At <= now)
            {
                string action = s_actions[0].Action;
                // The action is removed before it executes, so it runs once even if it throws.
                s_actions.RemoveAt(0);
                Console.WriteLine("player: " + now.ToString("0.0", CultureInfo.InvariantCulture) + " s " + action + "; " + State());
                // The argument is everything after the first colon. For example,
                // "type:Comments/Input=hi" has the kind "type" and the argument
                // "Comments/Input=hi".
                string arg = action.Substring(action.IndexOf(':') + 1);
                switch (action.Substring(0, action.IndexOf(':')))
                {
                    case "view": VuforiaHost.InView(arg); break;
                    case "unview": VuforiaHost.OutOfView(arg); break;
                    // A tap is a swipe that starts and ends at the same screen point (540, 900)
                    // over 0.05 s on the named object.
                    case "tap": TouchManager.Swipe(Canvas(arg).gameObject, new Vector2(540, 900), new Vector2(540, 900), 0.05f); break;
                    case "press": Canvas(arg).GetComponent<Button>().onClick.Invoke(); break;
                    case "toggle": Canvas(arg).GetComponent<Toggle>().isOn ^= true; break;
                    // The split is at the last dot, so "Comments/List#2.Open" calls Open on the
                    // second match for "Comments/List".
                    case "call": Call(Find(arg.Substring(0, arg.LastIndexOf('.'))), arg.Substring(arg.LastIndexOf('.') + 1)); break;
                    case "show": Show(Find(arg).transform, "  "); break;
                    // The path is what comes before the first '='; the text is everything after it
                    // and may itself contain '='.
                    case "type": Canvas(arg.Remove(arg.IndexOf('='))).GetComponent<InputField>().text = arg.Substring(arg.IndexOf('=') + 1); break;
                    case "state": break;
                    // Unrecognised kinds go to SceneActions.Run, and a false return from it prints
                    // the unknown-action line.
                    default: if (!SceneActions.Run(action.Substring(0, action.IndexOf(':')), arg)) Console.WriteLine("player: unknown action " + action); break;
                }
            }
        }

        // VuforiaState, current target, camera, tracker, focus triggers and the screens shown.
        public static string State()
        {
            var target = UnityEngine.Object.FindObjectOfType<TrackingViewModel>();
            var current = UnityEngine.Object.FindObjectOfType<TargetViewModel>()?.CurrentTrackable;
            string shown = string.Join(" ", UnityEngine.Object.FindObjectsOfType<UIView>().Where(v => v.IsVisible)
                .Select(v => v is Toast toast ? "Toast(" + toast.Context.Content + ")" : v.name));
            // Each missing piece prints "-": no TrackingViewModel, or a TargetViewModel with no
            // current trackable.
            return "VuforiaState " + (target ? target.VuforiaState.ToString() : "-")
                + ", target " + (current ? current.GetComponent<ImageTargetBehaviour>().TrackableName : "-")
                + ", camera " + CameraDevice.Instance.GetCameraDirection() + (CameraDevice.Instance.IsActive() ? " on" : " off")
                + ", tracker " + (TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive ? "on" : "off")
                + ", focus triggers " + CameraDevice.Instance.FocusTriggers
                + TargetStatus.State()
                + ", shown: " + shown;
        }

        private static Transform Canvas(string path)
        {
            // Paths are taken relative to the object named Canvas.
            return GameObject.Find("Canvas").transform.Find(path);
        }

        private static GameObject Find(string name)
        {
            // "Comments/List#2" gives the path segments [Comments, List] and picks the second
            // match, counted in the order FindObjectsOfType returns them. With no "#N", the first
            // match is used.
            string[] parts = name.Split('#');
            string[] path = parts[0].Split('/');
            Transform[] found = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => Matches(t, path)).ToArray();
            return found[parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0].gameObject;
        }

        private static bool Matches(Transform node, string[] path)
        {
            // The path is compared from its last segment upward through the parents and need not
            // reach a root. "List" matches any List, while "Comments/List" matches only a List
            // directly under Comments.
            for (int i = path.Length - 1; i >= 0; i--, node = node.parent)
            {
                if (node == null || node.name != path[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static void Call(GameObject target, string method)
        {
            foreach (Component component in target.GetComponents<Component>())
            {
                // The method is the first public, parameterless instance method of that name,
                // looked for component by component in GetComponents order.
                MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (info != null)
                {
                    info.Invoke(component, null);
                    return;
                }
            }
            throw new ArgumentException("no public " + method + "() on " + target.name);
        }

        private static void Show(Transform node, string indent)
        {
            var group = node.GetComponent<CanvasGroup>();
            var text = node.GetComponent<Text>();
            var image = node.GetComponent<RawImage>();
            // A node counts as hidden when it is inactive itself or its CanvasGroup alpha is 0.
            // Children are printed even when they are hidden.
            Console.WriteLine(indent + node.name
                + (!node.gameObject.activeSelf || (group != null && group.alpha == 0f) ? " (hidden)" : "")
                + (text != null ? " \"" + text.text + "\"" : "")
                + (image != null && image.texture != null ? " [" + image.texture.width + "x" + image.texture.height + "]" : "")
                + Context(node));
            foreach (Transform child in node)
            {
                // Each level of depth adds two spaces of indent.
                Show(child, indent + "  ");
            }
        }

        // " {State=UpToDate, Progress=1}": the view model's own properties of simple types, for a view.
        private static string Context(Transform node)
        {
            // The context is taken from the first component that has a Context property with a
            // non-null value.
            object context = node.GetComponents<Component>().Select(c => c.GetType().GetProperty("Context")?.GetValue(c)).FirstOrDefault(c => c != null);
            if (context == null)
            {
                return "";
            }
            // DeclaredOnly leaves out properties inherited from a base class. Only enum, primitive
            // and string values are printed.
            IEnumerable<string> values = context.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.PropertyType.IsEnum || p.PropertyType.IsPrimitive || p.PropertyType == typeof(string))
                .Select(p => p.Name + "=" + p.GetValue(context));
            return " {" + string.Join(", ", values) + "}";
        }
    }
}

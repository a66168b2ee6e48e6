using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace Ixvalin.Player
{
    // Stand-in-only host actions of a run (`--at SECONDS ACTION`): what the user or the camera does at that time.
    //   call OBJECT.METHOD   a tap on a button: the public method without arguments of a component of the active
    //                        object named OBJECT (a name or a path, such as Home or One/Player; "#N" takes the Nth)
    //   send COMMAND         the app command that a button of a screen not in the build yet sends (e.g. CloseTarget)
    //   in-view NAME, out-of-view NAME   the camera sees or loses the image target NAME (VuforiaHost)
    //   show OBJECT          prints the object's tree: names, "hidden" (inactive or CanvasGroup alpha 0), Text
    //                        contents, RawImage texture sizes and the simple values of a view's view model
    public static class HostActions
    {
        private static readonly List<(double At, string Action)> s_actions = new List<(double, string)>();

        public static void Add(string seconds, string action)
        {
            s_actions.Add((double.Parse(seconds, CultureInfo.InvariantCulture), action));
        }

        // The actions due by this time of the run, in their order on the command line.
        public static void Run(double seconds)
        {
            foreach (var action in s_actions.Where(a => a.At <= seconds).ToArray())
            {
                s_actions.Remove(action);
                string[] words = action.Action.Split(new[] { ' ' }, 2);
                Console.WriteLine("player: at " + seconds.ToString("0.0", CultureInfo.InvariantCulture) + " s: " + action.Action);
                switch (words[0])
                {
                    case "call":
                        int dot = words[1].LastIndexOf('.');
                        Call(Find(words[1].Substring(0, dot)), words[1].Substring(dot + 1));
                        break;
                    case "send": UnityEngine.Object.FindObjectOfType<View>().SendCommand((ApplicationCommand)Enum.Parse(typeof(ApplicationCommand), words[1])); break;
                    case "in-view": VuforiaHost.InView(words[1]); break;
                    case "out-of-view": VuforiaHost.OutOfView(words[1]); break;
                    case "show": Show(Find(words[1]).transform, "  "); break;
                    default: throw new ArgumentException("unknown host action: " + action.Action);
                }
            }
        }

        private static GameObject Find(string name)
        {
            string[] parts = name.Split('#');
            string[] path = parts[0].Split('/');
            Transform[] found = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => Matches(t, path)).ToArray();
            return found[parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0].gameObject;
        }

        private static bool Matches(Transform node, string[] path)
        {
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
            Console.WriteLine(indent + node.name
                + (!node.gameObject.activeSelf || (group != null && group.alpha == 0f) ? " (hidden)" : "")
                + (text != null ? " \"" + text.text + "\"" : "")
                + (image != null && image.texture != null ? " [" + image.texture.width + "x" + image.texture.height + "]" : "")
                + Context(node));
            foreach (Transform child in node)
            {
                Show(child, indent + "  ");
            }
        }

        // " {State=UpToDate, Progress=1}": the view model's own properties of simple types, for a view.
        private static string Context(Transform node)
        {
            object context = node.GetComponents<Component>().Select(c => c.GetType().GetProperty("Context")?.GetValue(c)).FirstOrDefault(c => c != null);
            if (context == null)
            {
                return "";
            }
            IEnumerable<string> values = context.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.PropertyType.IsEnum || p.PropertyType.IsPrimitive || p.PropertyType == typeof(string))
                .Select(p => p.Name + "=" + p.GetValue(context));
            return " {" + string.Join(", ", values) + "}";
        }
    }
}

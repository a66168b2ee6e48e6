using System.Linq;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.View;
using UnityEngine;

namespace Ixvalin.Player
{
    // More host input on the main scene's Canvas (--at S ACTION): call:PATH.Method is the user pressing the button
    // that the scene wires to a view's public method (e.g. call:TargetTracked/Albums/1.Switch, the second album row);
    // a number in the path is a child's index. The state adds the current target's
    // TargetState, its albums (the selected one in brackets) and what its scene put under it.
    public static class HostCalls
    {
        public static void Call(string arg)
        {
            var view = At(arg.Substring(0, arg.LastIndexOf('.'))).GetComponent<View>();
            view.GetType().GetMethod(arg.Substring(arg.LastIndexOf('.') + 1)).Invoke(view, null);
        }

        public static string State()
        {
            var tracked = Object.FindObjectOfType<TrackedViewModel>();
            if (!tracked || !tracked.CurrentTrackable)
            {
                return "";
            }
            return ", TargetState " + tracked.TargetState
                + ", albums " + string.Join(" ", (tracked.Albums ?? new RecoAlbum[0]).Select(a => a == tracked.CurrentAlbum ? "[" + a.Name + "]" : a.Name))
                + ", bookmark " + (tracked.BookmarkState ? "on" : "off")
                + ", on the target: " + string.Join(" ", tracked.CurrentTrackable.transform.Cast<Transform>().Select(Content));
        }

        private static string Content(Transform node)
        {
            return node.name + (node.childCount > 0 ? "(" + string.Join(" ", node.Cast<Transform>().Select(c => c.name)) + ")" : "");
        }

        private static Transform At(string path)
        {
            Transform node = GameObject.Find("Canvas").transform;
            foreach (string name in path.Split('/'))
            {
                node = int.TryParse(name, out int index) ? node.GetChild(index) : node.Find(name);
            }
            return node;
        }
    }
}

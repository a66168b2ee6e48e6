using System.Linq;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.View;
using UnityEngine;

namespace Ixvalin.Player
{
    // What the host prints of the current target: its TargetState, its albums (the selected one in brackets), the
    // bookmark flag and what its scene put under it.
    public static class TargetStatus
    {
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
    }
}

// Stand-in for UnityEngine (not Unity's code): immediate-mode GUI buttons. Nothing is drawn: each frame, after
// LateUpdate, behaviours hear OnGUI; GUI.Button records its rectangle (EngineHost.GUIButtons) and returns true when
// the click the host set (EngineHost.ClickGUI, screen points from the top left) falls inside it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUIStyle
    {
    }

    public sealed class GUISkin : Object
    {
        [SerializeField]
        private GUIStyle[] _customStyles = new GUIStyle[0];

        public GUIStyle[] customStyles
        {
            get { return _customStyles; }
            set { _customStyles = value; }
        }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            EngineHost.GUIButtons.Add(position);
            return EngineHost.s_click is Vector2 click && position.Contains(click);
        }
    }

    public static partial class EngineHost
    {
        internal static Vector2? s_click;

        // Stand-in only: the rectangles of the buttons drawn in the last OnGUI pass.
        public static List<Rect> GUIButtons { get; } = new List<Rect>();

        // Stand-in only: a click at that point, delivered in the next frame's OnGUI pass.
        public static void ClickGUI(Vector2 point)
        {
            s_click = point;
        }

        private static void RunOnGUI()
        {
            GUIButtons.Clear();
            foreach (Component c in Lifecycle.Components.ToArray())
            {
                if (c._started && Runs(c))
                {
                    Lifecycle.Send(c, "OnGUI");
                }
            }
            s_click = null;
        }
    }
}

// Stand-in for TouchScript's gestures (not TouchScript's code): each reacts to a touch the host injects through
// TouchManager.Swipe. Distances are in screen pixels.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        internal abstract void Touched(Vector2 from, Vector2 to, float seconds);
    }

    // Pressed when the finger goes down.
    public class PressGesture : Gesture
    {
        public event EventHandler<EventArgs> Pressed;

        public Vector2 NormalizedScreenPosition { get; private set; }

        internal override void Touched(Vector2 from, Vector2 to, float seconds)
        {
            NormalizedScreenPosition = new Vector2(from.x / Screen.width, from.y / Screen.height);
            Pressed?.Invoke(this, EventArgs.Empty);
        }
    }

    // Tapped when the finger is lifted where it went down.
    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        internal override void Touched(Vector2 from, Vector2 to, float seconds)
        {
            if ((to - from).magnitude < 10f)
            {
                Tapped?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    // Flicked when the finger covered MinDistance (as a fraction of the screen width) within the last FlickTime
    // seconds, along Direction.
    public class FlickGesture : Gesture
    {
        public enum GestureDirection
        {
            Any,
            Horizontal,
            Vertical
        }

        public event EventHandler<EventArgs> Flicked;

        public GestureDirection Direction { get; set; }

        public float MovementThreshold { get; set; }

        public float FlickTime { get; set; }

        public float MinDistance { get; set; }

        public Vector2 ScreenFlickVector { get; private set; }

        internal override void Touched(Vector2 from, Vector2 to, float seconds)
        {
            Vector2 move = to - from;
            float recent = seconds > FlickTime ? FlickTime / seconds : 1f;
            bool along = Direction == GestureDirection.Any
                || (Direction == GestureDirection.Horizontal ? Mathf.Abs(move.x) > Mathf.Abs(move.y) : Mathf.Abs(move.y) > Mathf.Abs(move.x));
            if (along && move.magnitude * recent >= MinDistance * Screen.width)
            {
                ScreenFlickVector = move;
                Flicked?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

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

    // Tapped when the finger is lifted where it went down, NumberOfTapsRequired times within TimeLimit seconds
    // of the first tap (else the taps are dropped: the gesture failed). With RequireGestureToFail, a recognized
    // tap waits until that gesture has failed, and is dropped if it is recognized instead.
    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        public int NumberOfTapsRequired { get; set; } = 1;

        public float TimeLimit { get; set; } = float.PositiveInfinity;

        public Gesture RequireGestureToFail { get; set; }

        private int _taps;
        private float _firstTap;
        private int _recognized;
        private bool _waiting;
        private int _seen;

        internal override void Touched(Vector2 from, Vector2 to, float seconds)
        {
            if ((to - from).magnitude >= 10f)
            {
                return;
            }
            if (_taps++ == 0)
            {
                _firstTap = Time.time;
            }
            if (_taps < NumberOfTapsRequired)
            {
                return;
            }
            _taps = 0;
            if (RequireGestureToFail is TapGesture other)
            {
                _waiting = true;
                _seen = other._recognized;
                return;
            }
            Recognize();
        }

        private void Recognize()
        {
            _recognized++;
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        private void Update()
        {
            if (_taps > 0 && Time.time - _firstTap > TimeLimit)
            {
                _taps = 0;
            }
            if (_waiting && RequireGestureToFail is TapGesture other && other._taps == 0)
            {
                _waiting = false;
                if (other._recognized == _seen)
                {
                    Recognize();
                }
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

        /// <summary>
        /// Stored but never read in this stub; in TouchScript the finger must first move this far
        /// before a flick can start.
        /// </summary>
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

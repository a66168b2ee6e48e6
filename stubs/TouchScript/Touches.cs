// Stand-in for TouchScript (not TouchScript's code): the manager's touch points and their TouchesMoved event.
// The host or a test moves fingers with TouchManager.Move (stand-in only).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
    public sealed partial class TouchManager
    {
        private readonly List<TouchPoint> _activeTouches = new List<TouchPoint>();

        // The manager of the running scene (the last one awake), or null.
        public static TouchManager Instance { get; private set; }

        public IList<TouchPoint> ActiveTouches
        {
            get { return _activeTouches; }
        }

        public event EventHandler<TouchEventArgs> TouchesMoved;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        // Stand-in only: the fingers (one per pair) are down at `from` and move to `to` in one step, then lift.
        public static void Move(params (Vector2 From, Vector2 To)[] fingers)
        {
            TouchManager manager = Instance;
            var moved = new List<TouchPoint>();
            foreach ((Vector2 from, Vector2 to) in fingers)
            {
                moved.Add(new TouchPoint(to, from));
            }
            manager._activeTouches.AddRange(moved);
            manager.TouchesMoved?.Invoke(manager, new TouchEventArgs(moved));
            manager._activeTouches.Clear();
        }
    }

    public sealed class TouchPoint
    {
        internal TouchPoint(Vector2 position, Vector2 previousPosition)
        {
            Position = position;
            PreviousPosition = previousPosition;
        }

        public Vector2 Position { get; private set; }

        public Vector2 PreviousPosition { get; private set; }
    }

    public sealed class TouchEventArgs : EventArgs
    {
        internal TouchEventArgs(IList<TouchPoint> touches)
        {
            Touches = touches;
        }

        public IList<TouchPoint> Touches { get; private set; }
    }
}

// Imported by the project, which uses none of its types: one empty type so that the namespace exists.
namespace TouchScript.Hit
{
    public static class HitNamespace
    {
    }
}

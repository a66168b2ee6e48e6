// Stand-in for Vuforia's TrackerManager and trackers (not Vuforia's code): one object tracker whose running
// state decides whether the image targets in view are tracked.
using System;
using System.Collections.Generic;

namespace Vuforia
{
    public partial class TrackerManager
    {
        private static readonly TrackerManager s_instance = new TrackerManager();

        private readonly Dictionary<Type, Tracker> _trackers = new Dictionary<Type, Tracker>();

        public static TrackerManager Instance
        {
            get { return s_instance; }
        }

        public T GetTracker<T>() where T : Tracker, new()
        {
            if (!_trackers.TryGetValue(typeof(T), out Tracker tracker))
            {
                _trackers[typeof(T)] = tracker = new T();
            }
            return (T)tracker;
        }

        // A fresh process: no tracker made yet.
        internal void Reset()
        {
            _trackers.Clear();
        }
    }

    public abstract class Tracker
    {
        public bool IsActive { get; private set; }

        public bool Start()
        {
            IsActive = true;
            return true;
        }

        public void Stop()
        {
            IsActive = false;
        }
    }

    public partial class ObjectTracker : Tracker
    {
    }
}

// Stand-in for Vuforia's trackable behaviours (not Vuforia's code): what the app's trackable view models register
// with. Each frame, while the object tracker runs, an enabled target goes TRACKED when the host has put its name
// in view (VuforiaHost) and NOT_FOUND when it leaves; its handlers hear each change.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            UNDEFINED,
            UNKNOWN,
            NOT_FOUND,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        internal readonly List<ITrackableEventHandler> _handlers = new List<ITrackableEventHandler>();

        [SerializeField]
        internal string _trackableName;

        public virtual string TrackableName
        {
            get { return _trackableName; }
        }

        public Status CurrentStatus { get; private set; } = Status.UNKNOWN;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            _handlers.Add(handler);
        }

        private void Update()
        {
            bool seen = TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive && VuforiaHost.IsInView(TrackableName);
            if (seen == (CurrentStatus == Status.TRACKED))
            {
                return;
            }
            Status previous = CurrentStatus;
            CurrentStatus = seen ? Status.TRACKED : Status.NOT_FOUND;
            foreach (ITrackableEventHandler handler in _handlers.ToArray())
            {
                handler.OnTrackableStateChanged(previous, CurrentStatus);
            }
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
    }
}

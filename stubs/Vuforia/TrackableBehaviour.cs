// Stand-in for Vuforia's trackable behaviours (not Vuforia's code): what the app's trackable view models register
// with. Each frame, while the object tracker runs, an enabled target goes TRACKED when the host has put its name
// in view (VuforiaHost) and NOT_FOUND when it leaves; its handlers hear each change. A target that stands at the
// ARCamera's own point (as it was created) is put in front of the camera from its first frame, before any tracking,
// where a 1-unit scene fits the view (60 degrees high at 2 units: 2.3 units), so a scene that starts on it, tracked
// or not, stores its pose on the target; one the host has moved stays where it is.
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
            get { return Trackable != null ? Trackable.Name : _trackableName; }
        }

        // The dataset's target when an activated dataset created this behaviour (DataSet.cs).
        public Trackable Trackable { get; internal set; }

        public Status CurrentStatus { get; private set; } = Status.UNKNOWN;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            _handlers.Add(handler);
        }

        private void Update()
        {
            Transform camera = VuforiaBehaviour.Instance ? VuforiaBehaviour.Instance.transform : null;
            if (camera && transform.position == camera.position)
            {
                transform.position = camera.TransformPoint(new Vector3(0f, 0f, 2f));
            }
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

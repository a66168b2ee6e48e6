// Stand-in for Vuforia's datasets (not Vuforia's code): a dataset loads the image targets that its .xml lists
// (<ImageTarget name=".."/> elements); activating it creates a GameObject "New Game Object" with an
// ImageTargetBehaviour per target, which the host then puts in view by the target's name (VuforiaHost). The state
// manager finds the trackable behaviours and destroys those of a trackable.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public partial class VuforiaUnity
    {
        public enum StorageType
        {
            STORAGE_APP,
            STORAGE_APPRESOURCE,
            STORAGE_ABSOLUTE
        }
    }

    public sealed class Trackable
    {
        private static int s_lastId;

        internal Trackable(string name)
        {
            ID = ++s_lastId;
            Name = name;
        }

        public int ID { get; private set; }

        public string Name { get; private set; }
    }

    public sealed class DataSet
    {
        private readonly List<Trackable> _trackables = new List<Trackable>();

        internal bool Active;

        // False when the file is missing or is not a dataset.
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            try
            {
                _trackables.AddRange(XDocument.Load(path).Descendants("ImageTarget").Select(t => new Trackable((string)t.Attribute("name"))));
                return true;
            }
            catch (System.Exception e) when (e is IOException || e is System.Xml.XmlException)
            {
                return false;
            }
        }

        public IEnumerable<Trackable> GetTrackables()
        {
            return _trackables;
        }
    }

    public partial class ObjectTracker
    {
        private readonly List<DataSet> _dataSets = new List<DataSet>();

        public DataSet CreateDataSet()
        {
            var set = new DataSet();
            _dataSets.Add(set);
            return set;
        }

        public bool ActivateDataSet(DataSet set)
        {
            if (!_dataSets.Contains(set) || set.Active)
            {
                return false;
            }
            set.Active = true;
            foreach (Trackable trackable in set.GetTrackables())
            {
                new GameObject("New Game Object").AddComponent<ImageTargetBehaviour>().Trackable = trackable;
            }
            return true;
        }

        public bool DestroyDataSet(DataSet set, bool destroyGameObjects)
        {
            if (!_dataSets.Remove(set))
            {
                return false;
            }
            if (set.Active)
            {
                foreach (Trackable trackable in set.GetTrackables())
                {
                    TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(trackable, destroyGameObjects);
                }
            }
            return true;
        }

        public bool DestroyAllDataSets(bool destroyGameObjects)
        {
            foreach (DataSet set in _dataSets.ToArray())
            {
                DestroyDataSet(set, destroyGameObjects);
            }
            return true;
        }
    }

    public partial class TrackerManager
    {
        private readonly StateManager _stateManager = new StateManager();

        public StateManager GetStateManager()
        {
            return _stateManager;
        }
    }

    public sealed class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            return Object.FindObjectsOfType<TrackableBehaviour>();
        }

        public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObjects)
        {
            foreach (TrackableBehaviour behaviour in GetTrackableBehaviours().Where(b => b.Trackable == trackable && trackable != null))
            {
                Object.Destroy(destroyGameObjects ? (Object)behaviour.gameObject : behaviour);
            }
        }
    }

    // Vuforia hides a target's own mesh at run time; here it only marks the target.
    public class TurnOffBehaviour : MonoBehaviour
    {
    }
}

// Stand-in for Vuforia's TargetFinder (not Vuforia's code): cloud recognition on the object tracker. Init takes the
// access key pair as given (kept, not judged) and succeeds unless the host has set an init error; while recognition
// runs, each Update reports a cloud target that the host has registered (VuforiaHost.AddCloudTarget) and put in view
// as a new search result, once per start of recognition, or the update error the host has set. EnableTracking gives
// a result its image target, which then follows the host's view like any other.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
    public class TargetFinder
    {
        public enum InitState
        {
            INIT_DEFAULT = 0,
            INIT_RUNNING = 1,
            INIT_SUCCESS = 2,
            INIT_ERROR_NO_NETWORK_CONNECTION = -1,
            INIT_ERROR_SERVICE_NOT_AVAILABLE = -2
        }

        public enum UpdateState
        {
            UPDATE_NO_MATCH = 0,
            UPDATE_NO_REQUEST = 1,
            UPDATE_ERROR_AUTHORIZATION_FAILED = -1,
            UPDATE_ERROR_PROJECT_SUSPENDED = -2,
            UPDATE_ERROR_NO_NETWORK_CONNECTION = -3,
            UPDATE_ERROR_SERVICE_NOT_AVAILABLE = -4,
            UPDATE_ERROR_BAD_FRAME_QUALITY = -5,
            UPDATE_ERROR_UPDATE_SDK = -6,
            UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE = -7,
            UPDATE_ERROR_REQUEST_TIMEOUT = -8
        }

        public sealed class TargetSearchResult
        {
            public string UniqueTargetId { get; internal set; }

            public string TargetName { get; internal set; }

            public string MetaData { get; internal set; }
        }

        private readonly HashSet<string> _reported = new HashSet<string>();
        private TargetSearchResult[] _results = new TargetSearchResult[0];
        private InitState _initState = InitState.INIT_DEFAULT;

        public string AccessKey { get; private set; }

        public string SecretKey { get; private set; }

        public bool IsRecognizing { get; private set; }

        public bool StartInit(string accessKey, string secretKey)
        {
            AccessKey = accessKey;
            SecretKey = secretKey;
            _initState = VuforiaHost.CloudInitError ?? InitState.INIT_SUCCESS;
            return true;
        }

        public InitState GetInitState()
        {
            return _initState;
        }

        public bool StartRecognition()
        {
            _reported.Clear();
            IsRecognizing = _initState == InitState.INIT_SUCCESS;
            return IsRecognizing;
        }

        public bool Stop()
        {
            IsRecognizing = false;
            return true;
        }

        public UpdateState Update()
        {
            _results = new TargetSearchResult[0];
            if (!IsRecognizing)
            {
                return UpdateState.UPDATE_NO_REQUEST;
            }
            if (VuforiaHost.CloudUpdateError.HasValue)
            {
                return VuforiaHost.CloudUpdateError.Value;
            }
            _results = VuforiaHost.s_cloudTargets.Where(t => VuforiaHost.IsInView(t.TargetName) && _reported.Add(t.UniqueTargetId)).ToArray();
            return UpdateState.UPDATE_NO_REQUEST;
        }

        // The new results of the last Update.
        public IEnumerable<TargetSearchResult> GetResults()
        {
            return _results;
        }

        public ImageTargetBehaviour EnableTracking(TargetSearchResult result, string gameObjectName)
        {
            var behaviour = new GameObject(gameObjectName).AddComponent<ImageTargetBehaviour>();
            behaviour._trackableName = result.TargetName;
            return behaviour;
        }
    }

    public partial class ObjectTracker
    {
        private readonly TargetFinder _targetFinder = new TargetFinder();

        public TargetFinder TargetFinder
        {
            get { return _targetFinder; }
        }
    }

    public static partial class VuforiaHost
    {
        internal static readonly List<TargetFinder.TargetSearchResult> s_cloudTargets = new List<TargetFinder.TargetSearchResult>();

        // A target of the cloud database: recognised while cloud recognition runs and its name is in view.
        public static void AddCloudTarget(string id, string name, string metadata)
        {
            s_cloudTargets.Add(new TargetFinder.TargetSearchResult { UniqueTargetId = id, TargetName = name, MetaData = metadata });
        }

        // The init or update error the cloud service answers with (none when null).
        public static TargetFinder.InitState? CloudInitError { get; set; }

        public static TargetFinder.UpdateState? CloudUpdateError { get; set; }

        private static void ResetCloud()
        {
            s_cloudTargets.Clear();
            CloudInitError = null;
            CloudUpdateError = null;
        }
    }
}

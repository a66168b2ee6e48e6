// Stand-in for Vuforia's TargetFinder (not Vuforia's code): the cloud recognition states that the app reports.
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
    }
}

// Stand-in for Vuforia's CameraDevice (not Vuforia's code): the device camera's direction, running state and
// focus mode (every mode is supported; each trigger-auto request, a focus trigger, is counted).
namespace Vuforia
{
    public sealed class CameraDevice
    {
        public enum CameraDirection
        {
            CAMERA_DEFAULT,
            CAMERA_BACK,
            CAMERA_FRONT
        }

        public enum FocusMode
        {
            FOCUS_MODE_TRIGGERAUTO = 1,
            FOCUS_MODE_CONTINUOUSAUTO = 2
        }

        private static CameraDevice s_instance = new CameraDevice();

        private CameraDirection _direction = CameraDirection.CAMERA_DEFAULT;
        private bool _initialized;
        private bool _active;

        public static CameraDevice Instance
        {
            get { return s_instance; }
        }

        internal static void Reset()
        {
            s_instance = new CameraDevice();
        }

        /// <summary>
        /// Always returns true here and only stores the direction. Vuforia's Init returns false
        /// when the camera cannot be initialised.
        /// </summary>
        public bool Init(CameraDirection direction)
        {
            _direction = direction;
            _initialized = true;
            return true;
        }

        public bool Deinit()
        {
            _active = false;
            _initialized = false;
            return true;
        }

        public bool Start()
        {
            _active = _initialized;
            return _active;
        }

        public bool Stop()
        {
            _active = false;
            return true;
        }

        public bool IsActive()
        {
            return _active;
        }

        public int FocusTriggers { get; private set; }

        public bool SetFocusMode(FocusMode mode)
        {
            if (mode == FocusMode.FOCUS_MODE_TRIGGERAUTO)
            {
                FocusTriggers++;
            }
            return true;
        }

        public CameraDirection GetCameraDirection()
        {
            return _direction;
        }
    }
}

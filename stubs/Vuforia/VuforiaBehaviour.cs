// Stand-in for Vuforia's VuforiaBehaviour and VuforiaUnity (not Vuforia's code): the ARCamera's behaviour that
// starts the camera device and the object tracker on Start and reports Initialized, then Started, through the
// registered callbacks (an init error instead when there is no webcam); pause and resume stop and restart the camera.
using System;
using System.Collections;
using UnityEngine;

namespace Vuforia
{
    public partial class VuforiaUnity
    {
        public enum InitError
        {
            INIT_NO_CAMERA
        }
    }

    public class VuforiaBehaviour : MonoBehaviour
    {
        private static VuforiaBehaviour s_instance;

        private Action<bool> _onPause;
        private Action<VuforiaUnity.InitError> _onInitError;
        private Action _onInitialized;
        private Action _onStarted;
        private bool _started;

        public static VuforiaBehaviour Instance
        {
            get { return s_instance; }
        }

        // The licence key as the app passed it; the stand-in does not judge it.
        public string AppLicenseKey { get; private set; }

        public void SetAppLicenseKey(string key)
        {
            AppLicenseKey = key;
        }

        public void RegisterOnPauseCallback(Action<bool> callback) { _onPause += callback; }
        public void UnregisterOnPauseCallback(Action<bool> callback) { _onPause -= callback; }
        public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback) { _onInitError += callback; }
        public void UnregisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback) { _onInitError -= callback; }
        public void RegisterVuforiaInitializedCallback(Action callback) { _onInitialized += callback; }
        public void UnregisterVuforiaInitializedCallback(Action callback) { _onInitialized -= callback; }
        public void RegisterVuforiaStartedCallback(Action callback) { _onStarted += callback; }
        public void UnregisterVuforiaStartedCallback(Action callback) { _onStarted -= callback; }

        private void Awake()
        {
            s_instance = this;
        }

        private IEnumerator Start()
        {
            yield return null;
            if (WebCamTexture.devices.Length == 0)
            {
                _onInitError?.Invoke(VuforiaUnity.InitError.INIT_NO_CAMERA);
                yield break;
            }
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_DEFAULT);
            _onInitialized?.Invoke();
            yield return null;
            CameraDevice.Instance.Start();
            TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
            _started = true;
            _onStarted?.Invoke();
        }

        private void OnApplicationPause(bool paused)
        {
            if (_started)
            {
                if (paused) CameraDevice.Instance.Stop(); else CameraDevice.Instance.Start();
            }
            _onPause?.Invoke(paused);
        }

        private void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
                TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
                CameraDevice.Instance.Stop();
                CameraDevice.Instance.Deinit();
            }
        }
    }
}

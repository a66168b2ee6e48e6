/*
 * Decides whether the main camera draws to the screen or into an off-screen RenderTexture, which
 * is exposed for binding as VideoTexture. When the application reaches Loaded, it creates that
 * texture at a configured fraction of the screen size, sets the Vuforia state to Idle and hides
 * the Android status bar. While the state is Idle the camera renders into the texture, and in
 * Tracking it renders to the screen again. Both the app's own Paused and Resumed events and the OS
 * pause callback detach and reattach the texture. Destroying the object clears the camera target
 * and releases the texture.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.Configuration;

namespace Ixvalin.ComponentModel
{
    public sealed class BackgroundViewModel : VuforiaViewModel
    {
        #region Settings
        
        /// <summary>
        /// Scale factor applied to both screen dimensions. Example: 0.5 on a 1920x1080 screen gives
        /// a 960x540 texture.
        /// </summary>
        [Configurable("interface.background.quality")]
        private float _quality;
        
        #endregion

        #region Private fields
        
        private RenderTexture _videoTexture;
        
        #endregion


        
        #region Constructors

        public BackgroundViewModel() { }

        #endregion


        
        #region Public properties

        public RenderTexture VideoTexture
        {
            get { return _videoTexture; }

            private set
            {
                if (_videoTexture == value)
                    return;

                _videoTexture = value;
                OnPropertyChanged("VideoTexture");
            }
        }

        #endregion

        #region Protected routines

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Camera.main may already be gone during teardown, so it is checked first. The camera
            // target is cleared before the texture is released.
            if (Camera.main)
                Camera.main.targetTexture = null;

            if (VideoTexture)
                VideoTexture.Release();
        }

        #endregion



        #region Event handlers

        protected override void OnApplicationStateChanged(ApplicationState state)
        {
            base.OnApplicationStateChanged(state);

            switch (state)
            {
                case ApplicationState.Loaded:

                    // Both dimensions are floored, so a quality of 0.5 on a height of 1081 gives
                    // 540. A 24-bit depth buffer is requested.
                    VideoTexture = new RenderTexture(Mathf.FloorToInt(_quality * Screen.width),
                        Mathf.FloorToInt(_quality * Screen.height), 24, RenderTextureFormat.ARGB32);
                    VuforiaState = VuforiaState.Idle;

                    using (var statusBar = new AndroidJavaClass("com.ixvalin.libeyesar.StatusBar"))
                        statusBar.CallStatic("hide");

                    break;
            }
        }

        protected override void OnVuforiaStateChanged(VuforiaState state)
        {
            base.OnVuforiaStateChanged(state);

            switch (state)
            {
                case VuforiaState.Idle:
                    Camera.main.targetTexture = VideoTexture;
                    break;

                case VuforiaState.Tracking:
                    Camera.main.targetTexture = null;
                    break;
            }
        }

        [EventCallback(ApplicationEvent.Paused)]
        private void OnPause()
        {
            // Only the Idle state uses the texture, so in any other state the camera target is
            // left alone.
            if (VuforiaState == VuforiaState.Idle)
                Camera.main.targetTexture = null;
        }

        [EventCallback(ApplicationEvent.Resumed)]
        private void OnResume()
        {
            if (VuforiaState == VuforiaState.Idle)
                Camera.main.targetTexture = VideoTexture;
        }

        private void OnApplicationPause(bool paused)
        {
            // OS pause callbacks are ignored until the Loaded state, because the texture is
            // created only then. Pausing always detaches the texture. Resuming restores it only if
            // the app is not in its own Paused state and Vuforia is Idle.
            if (ApplicationState != ApplicationState.Loaded)
                return;

            if (paused)
                Camera.main.targetTexture = null;
            else if (!Paused && VuforiaState == VuforiaState.Idle)
                Camera.main.targetTexture = VideoTexture;
        }

        #endregion
    }
}

/*
 * Base for Vuforia recognition view models. It keeps one live instance, hands the configured
 * license key to Vuforia, and turns Vuforia's start, initialize and init-error callbacks into
 * VuforiaState changes. Subclasses supply camera switching and closing as coroutines bound to
 * commands. Callbacks registered in Awake are removed in OnDestroy.
 */
using System;
using System.Collections;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Exceptions;
using Ixvalin.Video;
using IxbeNix.MVVM;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using URandom = UnityEngine.Random;

namespace Ixvalin.ComponentModel
{

    public abstract class RecognitionViewModel : TargetViewModel
    {
        private bool _initialized;

        [Configurable("vuforia.applicensekey")]
        private string _applicensekey;

        [Configurable("vuforia.target.persistent")]
        protected bool persistent;

        /// <summary>
        /// Shared by all subclasses, so only the first recognition view model to wake becomes the
        /// instance, whatever its concrete type.
        /// </summary>
        protected static RecognitionViewModel instance;

        [EventCallback(ApplicationCommand.SwitchCamera)]
        protected abstract IEnumerator OnSwitchCamera();

        [EventCallback(ApplicationEvent.TargetDisposing)]
        [EventCallback(ApplicationCommand.CloseTarget)]
        protected abstract IEnumerator OnClose();

        protected RecognitionViewModel()
        {
        }

        public bool Initialized
        {
            get { return _initialized; }
            protected set
            {
                if (_initialized == value) return;
                _initialized = value;
                OnPropertyChanged();
            }
        }

        protected override void Awake()
        {
            // A duplicate destroys only its own component and returns before base.Awake and the
            // Vuforia registration, so its callbacks are never registered.
            if (!instance)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(this);
                return;
            }
            base.Awake();

            // The license key is set before any callback is registered.
            VuforiaBehaviour.Instance.SetAppLicenseKey(_applicensekey);
            VuforiaBehaviour.Instance.RegisterOnPauseCallback(OnVuforiaPause);
            VuforiaBehaviour.Instance.RegisterVuforiaInitErrorCallback(OnVuforiaInitializeFailed);
            VuforiaBehaviour.Instance.RegisterVuforiaInitializedCallback(OnVuforiaInitialized);
            VuforiaBehaviour.Instance.RegisterVuforiaStartedCallback(OnVuforiaStarted);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Vuforia's behaviour may already be destroyed during teardown; Unity's null check
            // skips unregistering in that case.
            if (VuforiaBehaviour.Instance)
            {
                VuforiaBehaviour.Instance.UnregisterOnPauseCallback(OnVuforiaPause);
                VuforiaBehaviour.Instance.UnregisterVuforiaInitErrorCallback(OnVuforiaInitializeFailed);
                VuforiaBehaviour.Instance.UnregisterVuforiaInitializedCallback(OnVuforiaInitialized);
                VuforiaBehaviour.Instance.UnregisterVuforiaStartedCallback(OnVuforiaStarted);
            }
        }

        private void OnVuforiaStarted()
        {
            Debug.Log("VuforiaState.Started");
            VuforiaState = VuforiaState.Started;
        }

        private void OnVuforiaInitialized()
        {
            Debug.Log("VuforiaState.Initialized");
            VuforiaState = VuforiaState.Initialized;
        }

        /// <summary>
        /// Every init error, whatever its kind, sets the Error state.
        /// </summary>
        private void OnVuforiaInitializeFailed(VuforiaUnity.InitError error)
        {
            VuforiaState = VuforiaState.Error;
        }

        /// <summary>
        /// When Vuforia resumes while the application is still paused, the active camera is stopped
        /// again so it stays off.
        /// </summary>
        private void OnVuforiaPause(bool paused)
        {
            if (!paused && Paused && CameraDevice.Instance.IsActive())
            {
                CameraDevice.Instance.Stop();
            }
        }
    }
}

/*
 * Startup controller that checks for a camera and a reachable server, then applies the configured
 * Vuforia mode. Local and Cloud modes load their scene additively and mark the application loaded.
 * In Remote mode this class does nothing, and RemoteUpdaterViewModel's handler does the loading
 * instead.
 */
#region Using Directives

using System.Collections;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Networking;
using TouchScript;
using UnityEngine;
using UnityEngine.SceneManagement;

#endregion

namespace Ixvalin.ComponentModel
{
    [RequireComponent(typeof(TouchManager))]
    public sealed class RootViewModel : AnalyticsViewModel
    {
        #region Constants

        private const string LocalScene = "vuforia_local";
        private const string CloudScene = "vuforia_cloud";

        #endregion

        #region Fields

        [Configurable("vuforia.mode")]
        private VuforiaMode _mode;

        [Configurable("server.host")]
        private string _server;

        #endregion

        #region Constructors

        public RootViewModel()
        {
        }

        #endregion

        #region Unity Messages

        /// <summary>
        /// Runs as a coroutine. Either check failing raises an error and ends it, leaving the state
        /// at Loading and the mode unset.
        /// </summary>
        private IEnumerator Start()
        {
            ApplicationState = ApplicationState.Loading;

            if (WebCamTexture.devices.Length == 0)
            {
                RaiseError(ApplicationError.CameraNotFound);
                yield break;
            }

            using (IHeadRequest request = AsyncRequest.Head(_server))
            {
                yield return request;

                // Only an error with no response counts as no network. A server that answers with
                // an error status still lets startup continue.
                if (request.Error != null && request.Error.Response == null)
                {
                    RaiseError(ApplicationError.NetworkUnavailable);
                    yield break;
                }
            }

            // The configured mode is applied only after both checks pass.
            VuforiaMode = _mode;
        }

        #endregion

        #region ViewModel Overrides

        protected override void OnVuforiaModeChanged(VuforiaMode mode)
        {
            base.OnVuforiaModeChanged(mode);
            switch (mode)
            {
                case VuforiaMode.Local:
                    StartCoroutine(LoadScene(LocalScene));
                    break;
                // Intentionally empty: RemoteUpdaterViewModel loads the remote scene for this mode
                // after updating its data.
                case VuforiaMode.Remote:
                    break;
                case VuforiaMode.Cloud:
                    StartCoroutine(LoadScene(CloudScene));
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The scene can only be made active after it is loaded, so the switch waits for the async
        /// load.
        /// </summary>
        private IEnumerator LoadScene(string scene)
        {
            yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
            ApplicationState = ApplicationState.Loaded;
        }

        #endregion
    }
}

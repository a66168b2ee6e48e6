/*
 * Loads and shows the content attached to one recognized image target. When this instance becomes
 * the current trackable, Load downloads its asset bundle and loads every scene in it additively.
 * Loading discards EditorOnly roots and moves Player roots under the target, giving each a scene
 * view model. Vuforia state changes decide which image target stays enabled and when loaded
 * content is torn down. Preview completion enables only the target whose tid matches the previewed
 * id.
 */
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Networking.Policy;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using AssetBundle = UnityEngine.AssetBundle;
using WWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.ComponentModel
{
    public sealed class RemoteTrackableViewModel : TrackableViewModel
    {
        /// <summary>
        /// Holds the targetId value read from config.info; compared with preview ids and with
        /// RemoteMap asset targets.
        /// </summary>
        public string tid;

        public string asset;
        public string cover;

        /// <summary>
        /// Filled by Load from the bundle's scene paths and used to unload those scenes on
        /// teardown.
        /// </summary>
        public string[] sceneNames;

        /// <summary>
        /// Kept so teardown can unload the bundle if Load is stopped midway; Unload(false) leaves
        /// already loaded objects alive.
        /// </summary>
        private AssetBundle _bundle;

        protected override void OnVuforiaStateChanged(VuforiaState state)
        {
            base.OnVuforiaStateChanged(state);

            switch (state)
            {
                // Idle disables every target; only the current trackable in preview also tears
                // down, stopping Load, unloading the bundle, destroying re-parented children,
                // unloading the added scenes and marking itself Destroyed.
                case VuforiaState.Idle:
                    GetComponent<Vuforia.ImageTargetBehaviour>().enabled = false;
                    if (IsPreview && CurrentTrackable == this)
                    {
                        StopAllCoroutines();
                        if (_bundle)
                        {
                            _bundle.Unload(false);
                        }
                        foreach (Transform child in transform)
                        {
                            Destroy(child.gameObject);
                        }
                        if (sceneNames != null)
                        {
                            foreach (var sceneName in sceneNames)
                            {
                                SceneManager.UnloadScene(sceneName);
                            }
                        }
                        CurrentTrackable = null;
                        TargetState = TargetState.Destroyed;
                    }
                    break;
                case VuforiaState.Tracked:
                    // While one target is tracked, every other target is disabled so it cannot
                    // take over.
                    if (CurrentTrackable != this)
                    {
                        GetComponent<Vuforia.ImageTargetBehaviour>().enabled = false;
                    }
                    break;
                case VuforiaState.Tracking:
                    // Returning to Tracking discards the current target's content; every other
                    // target is re-enabled for detection.
                    if (CurrentTrackable == this)
                    {
                        StopAllCoroutines();
                        if (_bundle)
                        {
                            _bundle.Unload(false);
                        }
                        foreach (Transform child in transform)
                        {
                            Destroy(child.gameObject);
                        }
                        if (sceneNames != null)
                        {
                            foreach (var sceneName in sceneNames)
                            {
                                SceneManager.UnloadScene(sceneName);
                            }
                        }
                        CurrentTrackable = null;
                        TargetState = TargetState.Destroyed;
                    }
                    else
                    {
                        GetComponent<Vuforia.ImageTargetBehaviour>().enabled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        protected override void OnCurrentTrackableChanged(TrackableViewModel trackable)
        {
            base.OnCurrentTrackableChanged(trackable);
            // Only the instance that became current starts loading.
            if (trackable == this)
            {
                StartCoroutine(Load());
            }
        }

        [EventCallback(ApplicationEvent.PreviewImageComplete)]
        private void OnPreview(string id)
        {
            // All targets except the one with the matching tid are disabled; that one becomes
            // current, which starts Load through OnCurrentTrackableChanged.
            if (id != tid)
            {
                GetComponent<Vuforia.ImageTargetBehaviour>().enabled = false;
            }
            else
            {
                GetComponent<Vuforia.ImageTargetBehaviour>().enabled = true;
                CurrentTrackable = this;
            }
        }

        private IEnumerator Load()
        {
            // A null or empty asset leaves TargetState unchanged and raises no error event.
            if (string.IsNullOrEmpty(asset))
            {
                Debug.LogWarning("Invalid asset", this);
                yield break;
            }

            TargetState = TargetState.Loading;
            EventDispatcher.QueueEvent(this, ApplicationEvent.DownloadScenesBegin);

            using (var www = new WWW(asset, true))
            {
                // Polls the download each frame and queues a progress event after every frame it
                // waits.
                while (www.keepWaiting)
                {
                    yield return null;
                    EventDispatcher.QueueEvent(this, ApplicationEvent.DownloadSceneProgressChanged, www.progress);
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError(www.error);
                    RaiseError(ApplicationError.DownloadScenesFailed); TargetState = TargetState.Error;
                    yield break;
                }
                // Stored in _bundle before the check so teardown can still unload it if Load is
                // stopped later.
                var bundle = _bundle = www.assetBundle;
                if (!bundle)
                {
                    RaiseError(ApplicationError.DownloadScenesFailed); TargetState = TargetState.Error;
                    yield break;
                }
                // Scene paths become bare names, for example "Assets/Scenes/Intro.unity" becomes
                // "Intro", which the additive load and unload calls use.
                sceneNames = bundle.GetAllScenePaths().Select(scene => Path.GetFileNameWithoutExtension(scene)).ToArray();
                foreach (var sceneName in sceneNames)
                {
                    // Scenes load one at a time, and each is awaited before its root objects are
                    // read.
                    var load = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                    yield return load;

                    var scene = SceneManager.GetSceneByName(sceneName);
                    foreach (var go in scene.GetRootGameObjects())
                    {
                        if (go.CompareTag("EditorOnly"))
                        {
                            Destroy(go);
                        }
                        else if (go.CompareTag("Player"))
                        {
                            // Passing false keeps the object's local position, rotation and scale,
                            // so content stays placed relative to the target; roots with a
                            // PlayMakerFSM get UnityPlayMakerViewModel, the rest
                            // UnitySceneViewModel.
                            go.transform.SetParent(transform, false);
                            if (go.GetComponent<PlayMakerFSM>())
                            {
                                go.AddComponent<UnityPlayMakerViewModel>();
                            }
                            else
                            {
                                go.AddComponent<UnitySceneViewModel>();
                            }
                        }
                    }
                }
                // Unloaded with false once every scene is in, so the loaded scene objects remain.
                bundle.Unload(false);
            }

            // A short pause before announcing completion and marking the target Loaded.
            yield return new WaitForSeconds(0.2f);
            EventDispatcher.QueueEvent(this, ApplicationEvent.DownloadScenesComplete);

            TargetState = TargetState.Loaded;
        }
    }
}

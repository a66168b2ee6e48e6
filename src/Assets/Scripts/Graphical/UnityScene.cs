/*
 * Loads Unity scenes from an asset bundle URL. Load downloads the bundle and loads each scene in
 * it additively. It moves root objects tagged "Player" under the parent transform, each with a
 * view model, and destroys those tagged "EditorOnly". Unload destroys every child of that parent
 * and unloads the recorded scenes by name, so the parent is expected to hold only this scene's
 * objects. Progress follows the download and is set to 1 at the end; Success is only set when the
 * bundle was read.
 */
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.Networking.Policy;
using WWW = Ixvalin.Networking.Policy.WWW;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ixvalin.Graphical
{
    public sealed class UnityScene : Scene
    {
        private float _progress;

        /// <summary>
        /// Starts empty, so calling Unload before Load, or after a failed download, unloads no
        /// scenes.
        /// </summary>
        private string[] _sceneNames = new string[0];

        private readonly Transform _parent;

        public UnityScene(JToken scene, Transform parent)
            : base(scene, parent)
        {
			ConfigurationManager.Config<UnityScene>(this, false);

			var assetbundle = scene.SelectToken("assetbundle");
            if (assetbundle != null) this.AssetBundle = assetbundle.Value<string>();

            _parent = parent;
        }

        public string AssetBundle { get; private set; }

        public override SceneCategory Category { get { return SceneCategory.Unity; } }

        public override float Progress { get { return _progress; } }

        public override void Unload()
        {
            foreach (Transform child in _parent)
            {
                // Destroy is deferred to the end of the frame, so destroying children while
                // iterating the transform does not disturb the loop.
                UnityEngine.Object.Destroy(child.gameObject);
            }

            foreach (var name in _sceneNames)
            {
                SceneManager.UnloadScene(name);
            }
        }

        protected override IEnumerator Load()
        {
            // With no "assetbundle" value Load does nothing: Progress stays 0 and Success stays
            // unset.
            if (!string.IsNullOrEmpty(this.AssetBundle))
            {
                using (var www = new WWW(this.AssetBundle, true))
                {
                    www.ProgressChanged += progress =>
                    {
                        _progress = progress;
                    };

                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError(www.error);
                        yield break;
                    }

                    var bundle = www.assetBundle;
                    if (bundle)
                    {
                        // load every scene of the bundle by name, additively and one after another
                        _sceneNames = bundle.GetAllScenePaths().Select(scene => Path.GetFileNameWithoutExtension(scene)).ToArray();

                        // Scene paths become names by dropping folder and extension, so
                        // "Assets/Scenes/Lobby.unity" gives "Lobby". Each load is awaited before
                        // the next, so the scene can be found by name right after.
                        foreach (var sceneName in _sceneNames)
                        {
                            var load = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

                            yield return load;

                            var scene = SceneManager.GetSceneByName(sceneName);
                            foreach (var go in scene.GetRootGameObjects())
                            {
                                // Root objects with neither tag stay in the loaded scene and go
                                // away when Unload unloads it.
                                if (go.CompareTag("EditorOnly"))
                                {
                                    UnityEngine.Object.Destroy(go);
                                }
                                else if (go.CompareTag("Player"))
                                {
                                    go.transform.SetParent(_parent, false);

                                    // A PlayMakerFSM on the object selects the PlayMaker variant
                                    // of the view model.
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
                        
                        // Passing false frees the bundle itself but keeps the scenes and objects
                        // already loaded from it.
                        bundle.Unload(false);

                        this.Success = true;
                    }

                    // This runs even when the bundle could not be read, so Progress reaches 1
                    // without Success.
                    _progress = 1;
                }
            }
        }
    }
}

// Stand-in for UnityEngine.SceneManagement (not Unity's code): scenes registered by the host as scene descriptions
// (EngineHost.AddScene), loaded by name, single or additive, with one active scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly SceneManager.Loaded _loaded;

        internal Scene(SceneManager.Loaded loaded)
        {
            _loaded = loaded;
        }

        public string name
        {
            get { return _loaded != null ? _loaded.Name : null; }
        }

        public bool isLoaded
        {
            get { return _loaded != null && SceneManager.s_loaded.Contains(_loaded); }
        }

        public GameObject[] GetRootGameObjects()
        {
            return _loaded != null ? _loaded.Roots.FindAll(go => go).ToArray() : new GameObject[0];
        }
    }

    public static class SceneManager
    {
        internal sealed class Loaded
        {
            internal string Name;
            internal List<GameObject> Roots;
        }

        internal static readonly Dictionary<string, string> s_descriptions = new Dictionary<string, string>();
        internal static readonly List<Loaded> s_loaded = new List<Loaded>();
        private static Loaded s_active;

        internal static void Reset()
        {
            s_descriptions.Clear();
            s_loaded.Clear();
            s_active = null;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!s_descriptions.TryGetValue(sceneName, out string description))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (Loaded scene in s_loaded.ToArray())
                {
                    Unload(scene);
                }
            }
            var loaded = new Loaded { Name = sceneName, Roots = new List<GameObject>() };
            s_loaded.Add(loaded);
            if (s_active == null)
            {
                s_active = loaded;
            }
            // Roots are built before LoadScene returns, while Unity's LoadScene finishes the load
            // in the next frame.
            loaded.Roots.AddRange(SceneDescription.Build(description));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            LoadScene(sceneName, mode);
            // Already complete on return, unlike Unity, which loads the scene over later frames.
            operation.Complete();
            return operation;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            Loaded scene = s_loaded.Find(s => s.Name == sceneName);
            if (scene == null)
            {
                return false;
            }
            Unload(scene);
            return true;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            s_active = scene._loaded;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_loaded.Find(s => s.Name == name));
        }

        // The index-th loaded scene, in load order.
        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_loaded[index]);
        }

        private static void Unload(Loaded scene)
        {
            s_loaded.Remove(scene);
            if (s_active == scene)
            {
                s_active = s_loaded.Count > 0 ? s_loaded[0] : null;
            }
            foreach (GameObject go in scene.Roots)
            {
                // Objects kept by DontDestroyOnLoad stay in this unloaded scene's root list and
                // belong to no loaded scene, while Unity moves them into a DontDestroyOnLoad
                // scene.
                if (go && !go._dontDestroyOnLoad)
                {
                    Object.Destroy(go);
                }
            }
        }
    }
}

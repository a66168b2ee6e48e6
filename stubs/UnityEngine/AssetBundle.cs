// Stand-in for UnityEngine (not Unity's code): AssetBundle. Stand-in bundle format: a JSON object whose "scenes"
// maps each scene path to a scene description (SceneDescription's format); a loaded bundle's scenes can be
// loaded by name (the path's file name without extension) until the bundle is unloaded.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, string> _scenes = new Dictionary<string, string>();

        private AssetBundle()
        {
        }

        // Null, with an error logged, when the bytes are not a bundle.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            try
            {
                using (JsonDocument document = JsonDocument.Parse(binary))
                {
                    foreach (JsonProperty scene in document.RootElement.GetProperty("scenes").EnumerateObject())
                    {
                        bundle._scenes[scene.Name] = scene.Value.GetRawText();
                    }
                }
            }
            catch (System.Exception e) when (e is JsonException || e is KeyNotFoundException || e is System.InvalidOperationException || e is System.ArgumentNullException)
            {
                Debug.LogError("Failed to read data for the AssetBundle.");
                return null;
            }
            foreach (KeyValuePair<string, string> scene in bundle._scenes)
            {
                SceneManagement.SceneManager.s_descriptions[Path.GetFileNameWithoutExtension(scene.Key)] = scene.Value;
            }
            return bundle;
        }

        public string[] GetAllScenePaths()
        {
            return _scenes.Keys.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            foreach (string path in _scenes.Keys)
            {
                SceneManagement.SceneManager.s_descriptions.Remove(Path.GetFileNameWithoutExtension(path));
            }
            DestroyNow();
        }
    }
}

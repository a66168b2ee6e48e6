// Stand-in for UnityEngine (not Unity's code): Resources (files under EngineHost.ResourcesPath), ResourceRequest, TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static partial class Resources
    {
        private sealed class Loader
        {
            internal Type AssetType;
            internal Func<string, bool> Accepts;
            internal Func<string, Object> Load;
        }

        // Readers per asset type; one added later is tried first. Other asset kinds register from their own
        // file, e.g. from a [ModuleInitializer]: AddLoader(typeof(GameObject), f => f.EndsWith(".prefab"), ReadPrefab).
        private static readonly List<Loader> Loaders = new List<Loader>
        {
            new Loader { AssetType = typeof(TextAsset), Accepts = f => true, Load = f => new TextAsset(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f)) }
        };

        private static readonly Dictionary<(string, Type), Object> Cache = new Dictionary<(string, Type), Object>();

        internal static void AddLoader(Type assetType, Func<string, bool> acceptsFile, Func<string, Object> load)
        {
            Loaders.Insert(0, new Loader { AssetType = assetType, Accepts = acceptsFile, Load = load });
        }

        internal static void ClearCache()
        {
            Cache.Clear();
        }

        // The file for a Resources path: the exact file, else one whose name without its last extension matches.
        private static IEnumerable<string> FindFiles(string path)
        {
            // The exact file with its extension is found here too, while Unity's Resources.Load
            // needs the path without an extension.
            string full = Path.Combine(EngineHost.ResourcesPath, path.Replace('\\', '/'));
            if (File.Exists(full))
            {
                yield return full;
            }
            string directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
            {
                yield break;
            }
            string[] files = Directory.GetFiles(directory);
            Array.Sort(files, StringComparer.Ordinal);
            string stem = Path.GetFileName(full);
            foreach (string file in files)
            {
                if (file != full && Path.GetFileNameWithoutExtension(file) == stem)
                {
                    yield return file;
                }
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            foreach (string file in FindFiles(path))
            {
                foreach (Loader loader in Loaders)
                {
                    // With a wide type such as Object the first fitting loader wins and the
                    // TextAsset loader takes any file, so a file with no other loader comes back
                    // as a TextAsset, whereas Unity returns the asset's imported type.
                    if (systemTypeInstance.IsAssignableFrom(loader.AssetType) && loader.Accepts(file))
                    {
                        if (!Cache.TryGetValue((file, loader.AssetType), out Object asset) || !asset)
                        {
                            asset = loader.Load(file);
                            Cache[(file, loader.AssetType)] = asset;
                        }
                        return asset;
                    }
                }
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Loads at once, so the request is done when it is returned; Unity's request finishes
            // over later frames.
            var request = new ResourceRequest(Load(path, type));
            request.Complete();
            return request;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Object _asset;

        internal ResourceRequest(Object asset)
        {
            _asset = asset;
        }

        public Object asset
        {
            get { return _asset; }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        private readonly string _text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _text = text ?? string.Empty;
            _bytes = Encoding.UTF8.GetBytes(_text);
        }

        internal TextAsset(byte[] bytes, string name)
        {
            _bytes = bytes;
            using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                _text = reader.ReadToEnd();
            }
            this.name = name;
        }

        public string text
        {
            get { return _text; }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}

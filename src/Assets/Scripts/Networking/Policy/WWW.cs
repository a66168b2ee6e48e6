using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ixvalin.ComponentModel.Configuration;
using UnityEngine;

namespace Ixvalin.Networking.Policy
{
    // UnityEngine.WWW with a disk cache: with cache true a download is kept under the app's cache folder, and a
    // later load of the same URL is read from there. Polling keepWaiting (as a yielding coroutine does, on the main
    // thread) reports the progress through ProgressChanged.
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        public delegate void ProgressDelegate(float progress);

        private readonly string _url;
        private readonly bool _cache;
        private readonly bool _cached;
        private readonly UnityEngine.WWW _www;
        /// <summary>
        /// -1 is never a progress value (0 to 1), so the first poll always raises ProgressChanged.
        /// </summary>
        private float _reported = -1;
        /// <summary>
        /// keepWaiting keeps being polled after done, so this guards the cache write to run once.
        /// </summary>
        private bool _finished;

        public WWW(string url, bool cache)
        {
            string file = null;
            _url = url;
            _cache = cache;
            _cached = cache && GetCacheUrl(url, out file);
            _www = new UnityEngine.WWW(_cached ? file : url);
        }

        public event ProgressDelegate ProgressChanged;

        public string error
        {
            get { return _www.error; }
        }

        public string text
        {
            get { return _www.text; }
        }

        public byte[] bytes
        {
            get { return _www.bytes; }
        }

        public Texture2D texture
        {
            get { return _www.texture; }
        }

        public Texture2D textureNonReadable
        {
            get { return _www.textureNonReadable; }
        }

        public AssetBundle assetBundle
        {
            get { return _www.assetBundle; }
        }

        public float progress
        {
            get { return _www.progress; }
        }

        public override bool keepWaiting
        {
            get
            {
                var done = _www.isDone;
                if (done && !_finished)
                {
                    _finished = true;
                    // Only a successful network load is stored. A cache hit is never rewritten,
                    // and a failed load is not stored.
                    if (_cache && !_cached && string.IsNullOrEmpty(_www.error))
                    {
                        // ClearCache may have removed the folder; CreateDirectory does nothing
                        // when it exists.
                        Directory.CreateDirectory(CacheFolder);
                        File.WriteAllBytes(CacheFile(_url), _www.bytes);
                    }
                }
                // Once done, 1 is reported even if progress read lower, so listeners always see
                // completion.
                var current = done ? 1f : progress;
                // Raised only on change, not on every poll.
                if (_reported != current)
                {
                    _reported = current;
                    if (ProgressChanged != null) ProgressChanged(current);
                }
                // False ends the yield, and the cache file is written before the first false.
                return !done;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType type)
        {
            return _www.GetAudioClip(threeD, stream, type);
        }

        public void Dispose()
        {
            _www.Dispose();
        }

        private static string CacheFolder
        {
            get { return Path.Combine(Application.temporaryCachePath, "WWW"); }
        }

        // The cache file of a URL: a hash of the URL with the extension of its path.
        private static string CacheFile(string url)
        {
            using (var sha = SHA1.Create())
            {
                var hash = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(url)).Select(b => b.ToString("x2")));
                return Path.Combine(CacheFolder, hash + Path.GetExtension(new Uri(url).LocalPath));
            }
        }

        // True when the URL is in the cache; file is then the cached file's file:// URL.
        public static bool GetCacheUrl(string url, out string file)
        {
            var path = CacheFile(url);
            file = File.Exists(path) ? new Uri(path).AbsoluteUri : null;
            return file != null;
        }

        public static long GetCacheSize()
        {
            // Sums only the files directly in the folder; 0 when nothing was cached yet.
            return Directory.Exists(CacheFolder)
                ? new DirectoryInfo(CacheFolder).GetFiles().Sum(file => file.Length)
                : 0;
        }

        public static void ClearCache()
        {
            // Recursive delete; the next cache write recreates the folder.
            if (Directory.Exists(CacheFolder)) Directory.Delete(CacheFolder, true);
        }

        // An absolute URL: a relative or scheme-less one is taken relative to server.host. Null or empty stays so.
        public static string ResolveUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return url;
            var settings = new Settings();
            settings.Config(false);
            return new Uri(new Uri(settings.Server), url).AbsoluteUri;
        }

        // A configured folder (such as vuforia.remote.root) as an absolute path under the persistent data folder.
        public static string ResolvePath(string path)
        {
            // An absolute path replaces the base in Path.Combine, and GetFullPath collapses ..
            // segments.
            return Path.GetFullPath(Path.Combine(Application.persistentDataPath, path));
        }

        private sealed class Settings
        {
            [Configurable("server.host")]
            public string Server;
        }
    }
}

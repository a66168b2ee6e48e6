/*
 * Checks a remote manifest against the copy cached from the last check, downloads the packages
 * that are new or whose extracted folder is gone, unpacks them, and then loads the remote scene.
 * The flow is one coroutine, OnRemoteCheck. It fetches and parses the manifest, picks the updates,
 * and drives a Task that polls one Downloader per package until all finish. Then UnPackData
 * expands every downloaded package, the new manifest replaces the cache, and folders for entries
 * dropped from the manifest are deleted. GetFullName and GetFolderName derive the download file
 * and the extracted folder from the same encoded URL, so the two stay paired.
 */
#region Using Directives

using System;
using System.Collections;
using System.IO;
using System.Linq;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Networking.Policy;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using File = System.IO.File;
using Path = System.IO.Path;
using WWW = Ixvalin.Networking.Policy.WWW;

#endregion

namespace Ixvalin.ComponentModel
{
    /// <summary>
    /// With the error flag set to true, any reference to this type fails to compile, not just
    /// warns.
    /// </summary>
    [Obsolete("RemoteUpdaterViewModel is deprecated", true)]
    public sealed class RemoteUpdaterViewModel : VuforiaViewModel
    {
        #region Constants

        /// <summary>
        /// Scene loaded additively once the check finishes; it is unloaded before updating if
        /// already open, so it reloads with the new data.
        /// </summary>
        private const string RemoteScene = "vuforia_remote";
        /// <summary>
        /// File name under Application.persistentDataPath holding the raw manifest JSON from the
        /// last successful check.
        /// </summary>
        private const string RemoteCache = ".remote";

        #endregion

        #region Fields

        [Configurable("vuforia.remote.root")]
        private string _root;

        /// <summary>
        /// Address of the manifest JSON fetched at the start of each check.
        /// </summary>
        [Configurable("vuforia.remote.host")]
        private string _host;

        private bool _isBusy;

        #endregion

        #region Constructors

        public RemoteUpdaterViewModel()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs as a coroutine, started from OnVuforiaModeChanged in Remote mode. A download or
        /// parse failure raises RemoteCheckFailed and ends the coroutine before anything on disk
        /// changes.
        /// </summary>
        [EventCallback(ApplicationCommand.CheckRemote)]
        private IEnumerator OnRemoteCheck()
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.RemoteCheckBegin);

            RemoteMap cache = null;
            string raw;
            RemoteMap map;

            using (WWW www = new WWW(_host, false))
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError(www.error);
                    RaiseError(ApplicationError.RemoteCheckFailed, www.error);
                    yield break;
                }

                try
                {
                    raw = www.text;
                    // The raw text is kept as well, because the cache file stores the manifest
                    // exactly as received.
                    map = JsonConvert.DeserializeObject<RemoteMap>(www.text);

                    string path = Path.Combine(Application.persistentDataPath, RemoteCache);
                    // On the first run there is no cache file, so cache stays null and every
                    // manifest entry is treated as an update.
                    if (File.Exists(path))
                    {
                        cache = JsonConvert.DeserializeObject<RemoteMap>(File.ReadAllText(path));
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    RaiseError(ApplicationError.RemoteCheckFailed, e.Message);
                    yield break;
                }
            }

            // With a cache, an entry is updated if it is absent from the cached manifest (by
            // RemoteData equality) or its folder is missing on disk. Distinct removes entries that
            // meet both conditions. For example, one new entry plus one whose folder was deleted
            // gives two downloads, and an entry that is both new and folderless gives one.
            RemoteData[] updates = cache == null
                ? map.Database.ToArray()
                : map.Database.Except(cache.Database)
                      .Concat(map.Database.Where(d => !Directory.Exists(GetFolderName(map, d))))
                      .Distinct()
                      .ToArray();

            EventDispatcher.QueueEvent(this, ApplicationEvent.RemoteCheckComplete);

            if (updates.Length > 0)
            {
                // The active scene is switched to the first loaded scene before the remote scene
                // is unloaded, so the scene being removed is not the active one.
                Scene scene = SceneManager.GetSceneByName(RemoteScene);
                if (scene.isLoaded)
                {
                    SceneManager.SetActiveScene(SceneManager.GetSceneAt(0));
                    SceneManager.UnloadScene(scene.name);
                }

                VuforiaState = VuforiaState.None;
                ApplicationState = ApplicationState.Loading;
                EventDispatcher.QueueEvent(this, ApplicationEvent.UpdateDataBegin);

                // Each entry becomes a Downloader that saves the resolved URL to GetFullName's
                // path, the same place UnPackData later scans.
                Task task = new Task(updates.Select(data => new
                {
                    data,
                    url = WWW.ResolveUrl(map.Host + data.File),
                })
                                            .Select(a => new
                                            {
                                                a,
                                                path = GetFullName(map, a.data),
                                            })
                                            .Select(a => new Downloader(a.a.url, a.path))
                                            .ToArray());

                using (task)
                {
                    // Every read of keepWaiting advances each downloader by one step, so this loop
                    // drives the downloads itself and reports averaged progress once per frame.
                    while (task.keepWaiting)
                    {
                        yield return null;

                        EventDispatcher.QueueEvent(this, ApplicationEvent.UpdateDataProgressChanged, task.Progress);
                    }

                    // Failed downloads are only logged. Unpacking, rewriting the cache and loading
                    // the scene still go ahead.
                    if (task.FailedCount > 0)
                    {
                        Debug.LogError("Failed to download some remote data: " + task.FailedCount);
                    }
                }

                UnPackData();

                EventDispatcher.QueueEvent(this, ApplicationEvent.UpdateDataComplete);
            }

            // The new manifest is written even when nothing was downloaded, so the next check
            // compares against this one.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, RemoteCache), raw);

            if (cache != null)
            {
                // Folders named by the old manifest but not the new one are deleted. A failed
                // deletion is logged and skipped.
                var legacies = cache.Database.Select(d => GetFolderName(cache, d))
                                    .Except(map.Database.Select(d => GetFolderName(map, d)))
                                    .Select(p => new DirectoryInfo(p))
                                    .Where(f => f.Exists);

                foreach (var legacy in legacies)
                {
                    try
                    {
                        legacy.Delete(true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            // The remote scene may still be loaded when there were no updates, because it is only
            // unloaded on the update path.
            if (!SceneManager.GetSceneByName(RemoteScene).isLoaded)
            {
                yield return SceneManager.LoadSceneAsync(RemoteScene, LoadSceneMode.Additive);
            }
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(RemoteScene));
            ApplicationState = ApplicationState.Loaded;
        }

        /// <summary>
        /// Expands every .unitypackage in the root folder into a sibling folder of the same name
        /// without extension, then deletes the package. A package left over from an earlier run is
        /// therefore unpacked here too.
        /// </summary>
        private void UnPackData()
        {
            DirectoryInfo root = Directory.CreateDirectory(Path.GetFullPath(WWW.ResolvePath(_root)));
            FileInfo[] packages = root.GetFiles("*.unitypackage");

            foreach (FileInfo package in packages)
            {
                // Any earlier extraction for this package is removed first, so the folder holds
                // only the new contents.
                string dirName = Path.Combine(package.DirectoryName, Path.GetFileNameWithoutExtension(package.Name));
                if (Directory.Exists(dirName))
                {
                    Directory.Delete(dirName, true);
                }

                DirectoryInfo output = Directory.CreateDirectory(dirName);

                // A .unitypackage is a gzip-compressed tar, so it is read through both streams.
                using (var stream = package.OpenRead())
                using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(stream))
                using (var tar = new ICSharpCode.SharpZipLib.Tar.TarInputStream(gzipStream))
                {
                    ExtractTar(tar, output.FullName);
                }

                // Inside a Unity package, each asset sits in its own folder with an "asset" file
                // and a "pathname" file whose first line is the asset's project path. Each asset
                // is moved up to the output root under that path's file name, and its folder is
                // then deleted.
                foreach (var pathname in output.GetFiles("pathname", SearchOption.AllDirectories))
                {
                    FileInfo assetFile = new FileInfo(Path.Combine(pathname.DirectoryName, "asset"));
                    if (assetFile.Exists)
                    {
                        assetFile.MoveTo(Path.Combine(output.FullName,
                            Path.GetFileName(File.ReadAllLines(pathname.FullName).First())));
                    }
                    pathname.Directory.Delete(true);
                }

                // The first .dat file is opened as a zip archive, and only its "config.info" entry
                // is copied to the output root.
                FileInfo dataFile = output.GetFiles("*.dat").First();
                using (var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(dataFile.OpenRead()))
                {
                    var entry = zipFile.GetEntry("config.info");
                    var st = zipFile.GetInputStream(entry);
                    using (var fs = File.Create(Path.Combine(output.FullName, "config.info")))
                    {
                        ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(st, fs, new byte[4096]);
                    }
                    zipFile.Close();
                }

                package.Delete();
            }
        }

        /// <summary>
        /// Writes each tar entry under destination and creates parent folders as it goes.
        /// </summary>
        private static void ExtractTar(ICSharpCode.SharpZipLib.Tar.TarInputStream tar, string destination)
        {
            // The root ends in exactly one separator, so the prefix check below cannot match a
            // sibling folder that shares the name as a prefix.
            string root = Path.GetFullPath(destination)
                              .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                          + Path.DirectorySeparatorChar;

            ICSharpCode.SharpZipLib.Tar.TarEntry entry;
            while ((entry = tar.GetNextEntry()) != null)
            {
                // Tar names use '/', and leading separators are removed so that Path.Combine
                // treats the name as relative.
                string name = entry.Name.Replace('/', Path.DirectorySeparatorChar)
                                   .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string target = Path.GetFullPath(Path.Combine(root, name));
                // Entries whose full path resolves outside the root, for example through ".."
                // segments, are skipped.
                if (!target.StartsWith(root, StringComparison.Ordinal))
                {
                    continue;
                }

                if (entry.IsDirectory)
                {
                    Directory.CreateDirectory(target);
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(target));
                using (var fs = File.Create(target))
                {
                    tar.CopyEntryContents(fs);
                }
            }
        }

        /// <summary>
        /// Download path: the Base64 of the resolved URL with '/' changed to '_', plus the URL's
        /// extension. Base64 text has no '.', so ChangeExtension only appends one. A URL ending in
        /// .unitypackage gives "&lt;root&gt;/&lt;encoded&gt;.unitypackage", which UnPackData
        /// expands into "&lt;root&gt;/&lt;encoded&gt;", the folder GetFolderName returns.
        /// </summary>
        private string GetFullName(RemoteMap map, RemoteData data)
        {
            string url = WWW.ResolveUrl(map.Host + data.File);
            string hash = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(url)).Replace('/', '_');
            string extension = Path.GetExtension(new Uri(url).LocalPath);

            DirectoryInfo root = Directory.CreateDirectory(Path.GetFullPath(WWW.ResolvePath(_root)));
            string output = Path.Combine(root.FullName, Path.ChangeExtension(hash, extension));

            return output;
        }

        /// <summary>
        /// Same encoding as GetFullName but without an extension. This is the extracted folder
        /// whose existence decides updates and legacy deletion.
        /// </summary>
        private string GetFolderName(RemoteMap map, RemoteData data)
        {
            string url = WWW.ResolveUrl(map.Host + data.File);
            string hash = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(url)).Replace('/', '_');

            DirectoryInfo root = Directory.CreateDirectory(Path.GetFullPath(WWW.ResolvePath(_root)));
            string output = Path.Combine(root.FullName, hash);

            return output;
        }

        #endregion

        #region ViewModel Overrides

        /// <summary>
        /// Only Remote mode starts the check. Other modes are left to the base class.
        /// </summary>
        protected override void OnVuforiaModeChanged(VuforiaMode mode)
        {
            base.OnVuforiaModeChanged(mode);
            switch (mode)
            {
                case VuforiaMode.Remote:
                    StartCoroutine(OnRemoteCheck());
                    break;
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Yield instruction over a set of downloaders. Disposing it disposes each one.
        /// </summary>
        private sealed class Task : CustomYieldInstruction, IDisposable
        {
            private readonly Downloader[] _downloaders;

            public Task(Downloader[] downloaders)
            {
                _downloaders = downloaders;
            }

            void IDisposable.Dispose()
            {
                foreach (IDisposable disposable in _downloaders)
                {
                    disposable.Dispose();
                }
            }

            public float Progress
            {
                // The average of the per-download progress values. The caller only builds a Task
                // when there is at least one update, so the division is never by zero.
                get { return _downloaders.Sum(d => d.Progress) / _downloaders.Length; }
            }

            public int FailedCount
            {
                get { return _downloaders.Count(d => !d.IsSuccess); }
            }

            /// <summary>
            /// Steps every downloader on each read rather than stopping at the first unfinished
            /// one, so all downloads advance together. It reports true while any of them still has
            /// steps left.
            /// </summary>
            public override bool keepWaiting
            {
                get
                {
                    bool finished = true;

                    foreach (IEnumerator enumerator in _downloaders)
                    {
                        if (enumerator.MoveNext())
                        {
                            finished = false;
                        }
                    }

                    return !finished;
                }
            }
        }

        /// <summary>
        /// Wraps one download as a manually stepped enumerator. IsSuccess becomes true only after
        /// the bytes are written to disk.
        /// </summary>
        private sealed class Downloader : IDisposable, IEnumerator
        {
            private readonly IEnumerator _handler;
            private readonly string _url;
            private readonly string _path;

            private WWW _www;

            public Downloader(string url, string path)
            {
                _url = url;
                _path = path;
                // Creating the iterator runs none of its body. _www stays null until the first
                // MoveNext, so Progress reads 0 and Dispose does nothing before then.
                _handler = GetEnumerator();
            }

            bool IEnumerator.MoveNext()
            {
                return _handler.MoveNext();
            }

            void IEnumerator.Reset()
            {
                _handler.Reset();
            }

            object IEnumerator.Current
            {
                get { return _handler.Current; }
            }

            void IDisposable.Dispose()
            {
                if (_www != null)
                {
                    _www.Dispose();
                }
            }

            public float Progress
            {
                // 0 before the request is created, then the request's own progress.
                get { return _www == null ? 0 : _www.progress; }
            }

            public bool IsSuccess { get; private set; }

            /// <summary>
            /// Yields once per frame while the request is pending, then writes the bytes to _path.
            /// An error or write failure is logged and leaves IsSuccess false.
            /// </summary>
            private IEnumerator GetEnumerator()
            {
                using (_www = new WWW(_url, false))
                {
                    while (_www.keepWaiting)
                    {
                        yield return null;
                    }

                    if (!string.IsNullOrEmpty(_www.error))
                    {
                        Debug.LogError(_www.error);
                        yield break;
                    }

                    try
                    {
                        File.WriteAllBytes(_path, _www.bytes);
                        IsSuccess = true;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        #endregion
    }
}

/*
 * On entering remote mode, fetches a JSON map of remote albums and works out each album's local
 * state from the disk and stored build numbers. It then loads the remote scene additively and
 * announces completion. Begin and complete events bracket the check. A network or parse failure
 * raises an error and stops before any items are set. Local files live under the configured root,
 * named by an encoding of the album URL. The chosen album is remembered from the open-collection
 * command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Exceptions;
using Ixvalin.Networking.Policy;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Ixvalin.ComponentModel
{
    public sealed class RemoteAlbumListViewModel : VuforiaViewModel
    {
        /// <summary>
        /// Must match a scene name in the build; the scene is loaded additively and then made
        /// active.
        /// </summary>
        private const string RemoteScene = "vuforia_remote";


        [Configurable("vuforia.remote.root")]
        private string _root;

        [Configurable("vuforia.remote.host")]
        private string _host;

        private RemoteAlbum[] _items;

        private RemoteAlbum _selectedItem;

        public RemoteAlbumListViewModel()
        {
        }

        public RemoteAlbum[] Items
        {
            get { return _items; }
            private set
            {
                if (_items == value) return;
                _items = value;
                OnPropertyChanged();
            }
        }

        public RemoteAlbum SelectedItem
        {
            get { return _selectedItem; }
            private set
            {
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only Remote mode starts a check, and each entry into that mode starts a new one.
        /// </summary>
        protected override void OnVuforiaModeChanged(VuforiaMode mode)
        {
            base.OnVuforiaModeChanged(mode);
            switch (mode)
            {
                case VuforiaMode.Remote:
                    StartCoroutine(Load());
                    break;
            }
        }

        private IEnumerator Load()
        {
            // Queued first, so listeners such as the mask view model can react before the request
            // starts.
            EventDispatcher.QueueEvent(this, ApplicationEvent.RemoteCheckBegin);
            RemoteMap map;
            using (var www = new Ixvalin.Networking.Policy.WWW(_host,false))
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
                    // The try covers only the parse, because C# does not allow a yield inside a
                    // try that has a catch.
                    map = JsonConvert.DeserializeObject<RemoteMap>(www.text);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    RaiseError(ApplicationError.RemoteCheckFailed, e.Message);
                    yield break;
                }
            }
            var items = new List<RemoteAlbum>();
            foreach (var data in map.Database)
            {
                // Host and file path are joined as plain strings, so one of them must supply the
                // separating slash.
                var url = Networking.Policy.WWW.ResolveUrl(map.Host + data.File);
                var path = GetFullName(map, data);
                var cover = Networking.Policy.WWW.ResolveUrl(map.Host + data.Cover);
                AlbumState state;
                
                // The state is keyed by the resolved URL. A missing extracted folder or missing
                // stored build means Downloadable and clears any stale key. A stored build that
                // differs from the map's, such as 3 against 4, means Updatable. An equal build
                // means UpToDate.
                if (!Directory.Exists(GetFolderName(map, data)) || !PlayerPrefs.HasKey(url))
                {
                    PlayerPrefs.DeleteKey(url);
                    state = AlbumState.Downloadable;
                }
                else if (PlayerPrefs.GetInt(url) != data.Build)
                {
                    state = AlbumState.Updatable;
                }
                else
                {
                    state = AlbumState.UpToDate;
                }
                items.Add(new RemoteAlbum(url, path, data.Title, cover, state, data.Build, data.Collection));
            }
            Items = items.ToArray();
            // Items are already set by the time the remote scene loads.
            yield return SceneManager.LoadSceneAsync(RemoteScene, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(RemoteScene));
            ApplicationState = ApplicationState.Loaded;
            // The map is sent as the complete event's data.
            EventDispatcher.QueueEvent(this, ApplicationEvent.RemoteCheckComplete, map);
        }

        [EventCallback(ApplicationCommand.OpenCollection)]
        private void OnOpenCollection(RemoteAlbum item)
        {
            SelectedItem = item;
        }

        /// <summary>
        /// Encodes the URL's UTF-8 bytes in Base64 and swaps '/' for '_', so the result forms a
        /// single file name, then adds the URL path's extension. A URL ending in pack.tgz gives
        /// &lt;encoded&gt;.tgz under the resolved root. Base64 contains no dots, so ChangeExtension
        /// simply appends.
        /// </summary>
        private string GetFullName(RemoteMap map, RemoteData data)
        {
            var url = Networking.Policy.WWW.ResolveUrl(map.Host + data.File);
            var targetName = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(url)).Replace('/', '_');
            var ext = Path.GetExtension(new Uri(url).LocalPath);
            // Creating the root on every call makes sure it exists before the path is used; the
            // call has no effect when it already exists.
            var dir = Directory.CreateDirectory(Path.GetFullPath(Networking.Policy.WWW.ResolvePath(_root)));
            return Path.Combine(dir.FullName, Path.ChangeExtension(targetName, ext));
        }

        /// <summary>
        /// Returns the same encoded name without the extension. This is the folder UnPack extracts
        /// into for an archive stored at GetFullName's path, which lets Load test for it.
        /// </summary>
        private string GetFolderName(RemoteMap map, RemoteData data)
        {
            var url = Networking.Policy.WWW.ResolveUrl(map.Host + data.File);
            var targetName = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(url)).Replace('/', '_');
            var dir = Directory.CreateDirectory(Path.GetFullPath(Networking.Policy.WWW.ResolvePath(_root)));
            return Path.Combine(dir.FullName, targetName);
        }
    }
}

/*
 * Keeps the signed-in user's bookmark list, mirrored in a binary cache file under the persistent
 * data path. On Loaded the cache is read. When a user signs in, the server list is fetched if
 * nothing is held locally; otherwise the local IDs and sizes are sent for a sync. The request
 * coroutines queue Begin and Complete events and report failures through RaiseError with a state
 * code, and the tagged Complete handlers then merge or replace the collection and rewrite the
 * cache. Adds, removes and image requests also queue CheckBookmarkStateComplete, which tells
 * listeners whether the current item is bookmarked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;

namespace Ixvalin.ComponentModel
{
    public sealed class BookmarkListViewModel : VuforiaViewModel
    {
        #region Local cache
        
        /// <summary>
        /// The cache file name, combined with Application.persistentDataPath on both read and
        /// write.
        /// </summary>
        private const string BookmarkCache = ".bookmarks";

        #endregion



        #region Private fields

        /// <summary>
        /// Null until the cache or a server response fills it. The handlers below treat null and
        /// empty alike as having no bookmarks.
        /// </summary>
        private ObservableCollection<Bookmark> _bookmarks;

        #endregion



        #region Constructors

        public BookmarkListViewModel() { }

        #endregion



        #region Public properties

        public ObservableCollection<Bookmark> Bookmarks
        {
            get { return _bookmarks; }

            set
            {
                if (_bookmarks == value)
                    return;

                _bookmarks = value;
                OnPropertyChanged("Bookmarks");
            }
        }

        #endregion

        #region Event handlers

        protected override void OnApplicationStateChanged(ApplicationState state)
        {
            base.OnApplicationStateChanged(state);

            switch (state)
            {
                case ApplicationState.Loaded:

                    LoadLocal();
                    break;
            }
        }

        protected override void OnCurrentUserChanged(User user)
        {
            base.OnCurrentUserChanged(user);

            // Signing out does nothing here, so the list and the cache stay as they are. With no
            // local bookmarks the server list is fetched. With some, they are pushed for a sync
            // and the server's reply replaces the list.
            if (user != null)
            {
                if (Bookmarks == null || Bookmarks.Count == 0)
                    StartCoroutine(OnGetBookmarks());
                else
                    StartCoroutine(OnSyncBookmarks());
            }
        }

        [EventCallback(ApplicationCommand.GetBookmarks)]
        private IEnumerator OnGetBookmarks()
        {
            if (!SignedIn)
                yield break;

            // The request is yielded as a coroutine step. The using block disposes it on every
            // exit path, including the early yield breaks.
            using (var request = new Messages.Request.GetBookmarks(CurrentUser.ID))
            {
                EventDispatcher.QueueEvent(this, ApplicationEvent.GetBookmarksBegin);
                yield return request;

                // Failures are checked in three tiers: no response, an invalid response, and a
                // valid response whose state is not success. Each tier logs details and raises
                // GetBookmarksFailed with a matching state.
                if (!request.Success)
                {
                    Debug.LogError(request.Error);
                    Debug.LogError(request.RawPostData);

                    RaiseError(ApplicationError.GetBookmarksFailed,
                        Messages.Response.GetBookmarks.States.NoResponse);

                    yield break;
                }

                var response = request.Response;

                if (!response.IsValid)
                {
                    Debug.LogError(request.RawPostData);
                    Debug.LogError(request.RawResponse);

                    RaiseError(ApplicationError.GetBookmarksFailed,
                        Messages.Response.GetBookmarks.States.InvalidResponse);

                    yield break;
                }

                if (response.State != Messages.Response.GetBookmarks.States.Success)
                {
                    Debug.LogError(response.State);
                    Debug.LogError(request.RawResponse);
                    Debug.LogError(request.RawPostData);

                    RaiseError(ApplicationError.GetBookmarksFailed, response.State);
                    yield break;
                }

                // On success the array is passed to OnGetBookmarksComplete through the queued
                // event rather than written to the list here.
                EventDispatcher.QueueEvent(this, ApplicationEvent.GetBookmarksComplete, response.Bookmarks);
            }
        }

        [EventCallback(ApplicationCommand.SyncBookmarks)]
        private IEnumerator OnSyncBookmarks()
        {
            // Only sync when logged in and has any bookmarks
            if (!SignedIn || Bookmarks == null || Bookmarks.Count == 0)
                yield break;

            // Only ID and Size are sent, serialized as a JSON array of objects. Example:
            // [{"ID":5,"Size":1.2}].
            var postdata = JsonConvert.SerializeObject(
                Bookmarks.Select(bookmark => new {bookmark.ID, bookmark.Size}));

            using (var request = new Messages.Request.SyncBookmarks(CurrentUser.ID, postdata))
            {
                EventDispatcher.QueueEvent(this, ApplicationEvent.SyncBookmarksBegin);

                yield return request;

                if (!request.Success)
                {
                    Debug.LogError(request.Error);
                    Debug.LogError(request.RawPostData);

                    RaiseError(ApplicationError.SyncBookmarksFailed,
                        Messages.Response.SyncBookmarks.States.NoResponse);

                    yield break;
                }

                var response = request.Response;

                if (!response.IsValid)
                {
                    Debug.LogError(request.RawPostData);
                    Debug.LogError(request.RawResponse);

                    RaiseError(ApplicationError.SyncBookmarksFailed,
                        Messages.Response.SyncBookmarks.States.InvalidResponse);

                    yield break;
                }

                if (response.State != Messages.Response.SyncBookmarks.States.Success)
                {
                    Debug.LogError(response.State);
                    Debug.LogError(request.RawResponse);
                    Debug.LogError(request.RawPostData);
                    Debug.LogError(request.RawPostData);

                    RaiseError(ApplicationError.SyncBookmarksFailed, response.State);
                    yield break;
                }

                // The list the server returns then replaces the local one in
                // OnSyncBookmarksComplete.
                EventDispatcher.QueueEvent(this, ApplicationEvent.SyncBookmarksComplete, response.Bookmarks);
            }
        }
        
        /// <summary>
        /// Adding is keyed by ID: a bookmark whose ID is already present is not added again. The
        /// bookmarked state is still reported as true, and the cache is still rewritten.
        /// </summary>
        [EventCallback(ApplicationEvent.AddBookmarkComplete)]
        private void OnAddBookmarkComplete(Bookmark bookmark)
        {
            // Add bookmarks
            if (Bookmarks == null)
                Bookmarks = new ObservableCollection<Bookmark>(new[] { bookmark });

            else if (Bookmarks.All(b => b.ID != bookmark.ID))
                Bookmarks.Add(bookmark);

            EventDispatcher.QueueEvent(this, ApplicationEvent.CheckBookmarkStateComplete, true);

            UpdateLocal();
        }

        [EventCallback(ApplicationEvent.RemoveBookmarkComplete)]
        private void OnRemoveBookmarkComplete(int id)
        {
            if (Bookmarks != null)
            {
                // The loop runs backwards so that RemoveAt does not shift entries not yet checked.
                // Every entry with the ID is removed, duplicates included. With a null list,
                // nothing is reported or saved.
                for (var i = Bookmarks.Count - 1; i >= 0; --i)
                    if(Bookmarks[i].ID == id)
                        Bookmarks.RemoveAt(i);

                EventDispatcher.QueueEvent(this, ApplicationEvent.CheckBookmarkStateComplete, false);

                UpdateLocal();
            }
        }

        [EventCallback(ApplicationEvent.SyncBookmarksComplete)]
        private void OnSyncBookmarksComplete(Bookmark[] bookmarks)
        {
            // This replaces rather than merges, so local entries missing from the server's reply
            // are dropped from both the list and the cache.
            Bookmarks = new ObservableCollection<Bookmark>(bookmarks);
            UpdateLocal();
        }

        [EventCallback(ApplicationEvent.GetBookmarksComplete)]
        private void OnGetBookmarksComplete(Bookmark[] bookmarks)
        {
            // A null or empty server result leaves the local list and the cache untouched instead
            // of clearing them.
            if (bookmarks == null || bookmarks.Length == 0)
            {
                Debug.LogWarning("No bookmarks");
                return;
            }

            if (Bookmarks == null)
                Bookmarks = new ObservableCollection<Bookmark>(bookmarks);
            else
            {
                // Add and not replace cached bookmarks
                foreach (var bookmark in bookmarks)
                {
                    // Each lookup scans the whole list, so merging n server entries into m local
                    // ones takes about n times m comparisons. A cached entry is never overwritten
                    // by server data with the same ID.
                    if (Bookmarks.Any(b => b.ID == bookmark.ID))
                        continue;

                    Bookmarks.Add(bookmark);
                }
            }
              
            UpdateLocal();
        }
        
        [EventCallback(ApplicationEvent.RequestImageComplete)]
        private void OnRequestImageComplete(RecoImage image)
        {
            // Reports false when there is no list.
            EventDispatcher.QueueEvent(this, ApplicationEvent.CheckBookmarkStateComplete,
                Bookmarks != null && Bookmarks.Any(bookmark => bookmark.ID == image.ID));
        }

        #endregion

        #region Private routines

        private void LoadLocal()
        {
            var path = Path.Combine(Application.persistentDataPath, BookmarkCache);

            if (!File.Exists(path))
                return;

            try
            {
                var list = new List<Bookmark>();

                // The record layout must match UpdateLocal field for field: an Int32 ID, two
                // strings, a float Size, a string Source, then an Int64 date. Reading continues to
                // the end of the stream. A truncated file throws, the catch logs it, and Bookmarks
                // keeps its previous value because it is assigned only after the whole file has
                // been read.
                using (var reader = new BinaryReader(File.Open(path, FileMode.OpenOrCreate, FileAccess.Read)))
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        var bookmark = new Bookmark
                        {
                            ID = reader.ReadInt32(),
                            VuforiaID = reader.ReadString(),
                            Name = reader.ReadString(),
                            Size = reader.ReadSingle(),
                            Source = reader.ReadString(),
                            DateTime = System.DateTime.FromBinary(reader.ReadInt64())
                        };

                        list.Add(bookmark);
                    }

                Bookmarks = new ObservableCollection<Bookmark>(list);
            }

            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private void UpdateLocal()
        {
            try
            {
                var path = Path.Combine(Application.persistentDataPath, BookmarkCache);

                // FileMode.Create truncates the file, so the whole list is rewritten each time. A
                // null list leaves an empty file, which LoadLocal reads back as an empty
                // collection.
                using (var writer = new BinaryWriter(File.Open(path, FileMode.Create, FileAccess.Write)))
                    if (Bookmarks != null)
                        foreach (var bookmark in Bookmarks)
                        {
                            writer.Write(bookmark.ID);
                            writer.Write(bookmark.VuforiaID);
                            writer.Write(bookmark.Name);
                            writer.Write(bookmark.Size);
                            writer.Write(bookmark.Source);
                            // DateTime.ToBinary keeps the Kind, and DateTime.FromBinary in
                            // LoadLocal restores it.
                            writer.Write(bookmark.DateTime.ToBinary());
                        }
            }

            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        #endregion
    }

}

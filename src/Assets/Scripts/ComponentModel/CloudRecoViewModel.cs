/*
 * Drives cloud recognition from VuforiaState changes and a per-frame poll of the TargetFinder.
 * Started moves straight to Idle. The first Tracking runs Initialize, and later Tracking changes
 * restart scanning unless a target is held. Update turns the first search result into
 * CurrentTrackable and starts a chain of coroutines (RequestImage, then RequestMatches, then
 * Build) whose handle is kept in _loading, so that Unload, called from OnClose and OnSwitchAlbum,
 * can stop it. _image, _album and _scene record how far that chain got; the bookmark commands and
 * album switching rely on them.
 */
using System;
using System.Collections;
using System.Linq;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Graphical;
using UnityEngine;
using Vuforia;
using Request = Ixvalin.ComponentModel.Messages.Request;
using Response = Ixvalin.ComponentModel.Messages.Response;

namespace Ixvalin.ComponentModel
{
    // Cloud mode: while tracking, the TargetFinder scans; a search result is tracked (a LocalTrackableViewModel),
    // the server gives its image and albums, and the selected album's scene is built on it with SceneFactory.
    // Scanning stops while a target is held and resumes when it is closed. A bookmark is previewed the same way,
    // with no target in view (the content in the overlay pose).
    public sealed class CloudRecoViewModel : RecognitionViewModel
    {
        /// <summary>
        /// The cloud database credentials, read from the named configuration entries and passed to
        /// TargetFinder.StartInit.
        /// </summary>
        [Configurable("vuforia.cloud.accesskey")]
        private string _accessKey;

        [Configurable("vuforia.cloud.secretkey")]
        private string _secretKey;

        /// <summary>
        /// _image is the recognised or previewed image that the bookmark commands use; _album is
        /// the album being built, which OnSwitchAlbum compares against; _scene is its scene;
        /// _loading is the running request or build coroutine.
        /// </summary>
        private RecoImage _image;
        private RecoAlbum _album;
        private Scene _scene;
        private Coroutine _loading;

        /// <summary>
        /// Looked up from the object tracker on every use rather than cached.
        /// </summary>
        private static TargetFinder Finder
        {
            get { return TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder; }
        }

        protected override IEnumerator OnSwitchCamera()
        {
            if (!Initialized)
            {
                yield break;
            }

            // Stops scanning and the tracker, then waits past the frame end and until the camera
            // is active again before restarting; scanning resumes only when no target is held.
            Finder.Stop();
            TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
            yield return new WaitForEndOfFrame();
            while (!CameraDevice.Instance.IsActive()) { yield return null; }
            TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
            if (!CurrentTrackable)
            {
                Finder.StartRecognition();
            }
        }

        protected override IEnumerator OnClose()
        {
            // Removes the scene and the target as well. IsPreview is cleared one frame after the
            // switch to Idle, so code that reacts to that change in the same frame still sees a
            // preview.
            Unload(true);
            if (IsPreview)
            {
                VuforiaState = VuforiaState.Idle;
                yield return null;
                IsPreview = false;
            }
            else
            {
                VuforiaState = VuforiaState.Tracking;
                if (Initialized)
                {
                    Finder.StartRecognition();
                }
            }
        }

        protected override void OnVuforiaStateChanged(VuforiaState state)
        {
            base.OnVuforiaStateChanged(state);

            switch (state)
            {
                // Vuforia starting does not mean tracking: the app waits in Idle until something
                // sets Tracking.
                case VuforiaState.Started:
                    VuforiaState = VuforiaState.Idle;
                    break;
                case VuforiaState.Tracking:
                    // A preview sets Tracking itself with no camera target to find, so scanning
                    // must not start.
                    if (IsPreview)
                    {
                        break;
                    }
                    // Until initialisation completes, Initialize starts scanning itself if the
                    // state is still Tracking.
                    if (!Initialized)
                    {
                        StartCoroutine(Initialize());
                    }
                    else if (!CurrentTrackable)
                    {
                        Finder.StartRecognition();
                    }
                    break;
                case VuforiaState.Idle:
                    // Only stops scanning; a held target and its scene stay.
                    Finder.Stop();
                    break;
            }
        }

        private IEnumerator Initialize()
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.RecognitionInitializeBegin);

            Finder.StartInit(_accessKey, _secretKey);
            // Polls once per frame while initialisation runs; any end state other than
            // INIT_SUCCESS is raised with that state, and Initialized stays false, so Update keeps
            // returning early.
            while (Finder.GetInitState() == TargetFinder.InitState.INIT_RUNNING) { yield return null; }
            if (Finder.GetInitState() != TargetFinder.InitState.INIT_SUCCESS)
            {
                RaiseError(ApplicationError.CloudRecoInitializeFailed, Finder.GetInitState());
                yield break;
            }

            EventDispatcher.QueueEvent(this, ApplicationEvent.RecognitionInitializeComplete);
            Initialized = true;
            // The state may have changed during the wait, so scanning starts only if tracking is
            // still wanted.
            if (VuforiaState == VuforiaState.Tracking)
            {
                Finder.StartRecognition();
            }
        }

        private void Update()
        {
            if (!Initialized)
            {
                return;
            }

            // A negative update state is an error code: scanning stops, the code is sent with the
            // error, and nothing here restarts scanning.
            var state = Finder.Update();
            if (state < 0)
            {
                Finder.Stop();
                RaiseError(ApplicationError.CloudRecoUpdateFailed, state);
                return;
            }

            // Only the first result is used; scanning stops at once so that no second target is
            // enabled while this one loads.
            var result = Finder.GetResults().FirstOrDefault();
            if (result == null)
            {
                return;
            }

            Finder.Stop();
            Debug.Log("Cloud target " + result.TargetName + " (" + result.UniqueTargetId + "): " + result.MetaData);
            // EnableTracking creates the tracked object; the view model added to it copies this
            // model's persistent setting.
            var trackable = Finder.EnableTracking(result, result.TargetName).gameObject.AddComponent<LocalTrackableViewModel>();
            trackable.persistent = persistent;
            CurrentTrackable = trackable;
            TargetState = TargetState.Loading;
            // The handle is kept so that Unload can stop the loading.
            _loading = StartCoroutine(RequestImage(result.UniqueTargetId, trackable));
        }

        private IEnumerator RequestImage(string targetId, TrackableViewModel trackable)
        {
            using (var request = new Request.GetRecoImage(targetId))
            {
                yield return request;

                // Folds the three failure kinds into one state: no response, an unparsable
                // response, or the server's own non-success state.
                var state = !request.Success ? Response.GetRecoImage.States.NoResponse
                    : !request.Response.IsValid ? Response.GetRecoImage.States.InvalidResponse
                    : request.Response.State;
                if (state != Response.GetRecoImage.States.Success)
                {
                    Debug.LogError(state + ": " + (request.Error != null ? request.Error.Message : request.RawResponse));
                    RaiseError(ApplicationError.RequestImageFailed, state);
                    TargetState = TargetState.Error;
                    yield break;
                }

                // On success the chain continues in this coroutine with the image the server
                // returned.
                yield return RequestMatches(request.Response.Image, trackable);
            }
        }

        private IEnumerator RequestMatches(RecoImage image, TrackableViewModel trackable)
        {
            // _image is set before the matches request, so bookmarking works even if the matches
            // or the scene fail.
            _image = image;
            EventDispatcher.QueueEvent(this, ApplicationEvent.RequestImageComplete, image);

            using (var request = new Request.GetMatches(image.ID))
            {
                yield return request;

                if (!request.Success || !request.Response.IsValid || request.Response.State != Response.GetMatches.States.Success)
                {
                    Debug.LogError(request.Error != null ? request.Error.Message : request.RawResponse);
                    RaiseError(ApplicationError.RequestMatchesFailed);
                    TargetState = TargetState.Error;
                    yield break;
                }

                EventDispatcher.QueueEvent(this, ApplicationEvent.RequestMatchesComplete, request.Response);
                // Only the first album is built; with none, the target counts as loaded with no
                // content.
                var album = request.Response.Albums.FirstOrDefault();
                if (album == null)
                {
                    TargetState = TargetState.Loaded;
                    yield break;
                }

                EventDispatcher.QueueEvent(this, ApplicationEvent.AlbumSelected, album);
                yield return Build(album, trackable);
            }
        }

        private IEnumerator Build(RecoAlbum album, TrackableViewModel trackable)
        {
            _album = album;
            TargetState = TargetState.Loading;
            EventDispatcher.QueueEvent(this, ApplicationEvent.DownloadScenesBegin);

            // An album without a scene fails in the same way as a failed download.
            _scene = album.Scene != null ? SceneFactory.Build(album.Scene, trackable) : null;
            if (_scene != null)
            {
                // Progress is forwarded as an event; the handler is attached to this scene object
                // only.
                _scene.ProgressChanged += progress => EventDispatcher.QueueEvent(this, ApplicationEvent.DownloadSceneProgressChanged, progress);
                yield return _scene;
            }
            if (_scene == null || !_scene.Success)
            {
                RaiseError(ApplicationError.DownloadScenesFailed);
                TargetState = TargetState.Error;
                yield break;
            }

            EventDispatcher.QueueEvent(this, ApplicationEvent.DownloadScenesComplete);
            TargetState = TargetState.Loaded;
        }

        // The scene being loaded or shown goes; with the target too when it is held no more.
        private void Unload(bool target)
        {
            // The pending coroutine is stopped first so that it does not carry on for a target
            // that is being cleared.
            if (_loading != null)
            {
                StopCoroutine(_loading);
                _loading = null;
            }
            // Only a scene that finished successfully is unloaded; any other scene is only dropped
            // by reference.
            if (_scene != null && _scene.Success)
            {
                _scene.Unload();
            }
            _scene = null;
            _album = null;
            if (!CurrentTrackable)
            {
                return;
            }
            // The trackable's children are destroyed in both cases, so an album switch starts from
            // an empty target.
            foreach (Transform child in CurrentTrackable.transform)
            {
                Destroy(child.gameObject);
            }
            // With target set, the trackable object goes too, and _image with it, so the bookmark
            // commands raise errors until a new image arrives.
            if (target)
            {
                Destroy(CurrentTrackable.gameObject);
                CurrentTrackable = null;
                _image = null;
            }
        }

        [EventCallback(ApplicationCommand.SwitchAlbum)]
        private void OnSwitchAlbum(RecoAlbum album)
        {
            // Ignored when the album is the one already being shown or no target is held.
            if (album == _album || !CurrentTrackable)
            {
                return;
            }

            // The trackable is saved before Unload(false), which keeps it but clears the scene and
            // children, so the new album is built on the same object.
            var trackable = CurrentTrackable;
            Unload(false);
            _loading = StartCoroutine(Build(album, trackable));
        }

        [EventCallback(ApplicationCommand.PreviewBookmark)]
        private IEnumerator OnPreview(Bookmark bookmark)
        {
            // Only one preview runs at a time; IsPreview stays set until OnClose clears it.
            if (IsPreview)
            {
                Debug.LogWarning("Bookmark preview is already being loaded");
                yield break;
            }

            // IsPreview is set before Tracking, so the state handler neither initialises nor
            // starts scanning.
            EventDispatcher.QueueEvent(this, ApplicationEvent.Resumed);
            IsPreview = true;
            VuforiaState = VuforiaState.Tracking;
            yield return null;

            // Stops any scanning that was running before the preview began.
            Finder.Stop();
            // A plain GameObject without Vuforia tracking carries the content, and Lost is set
            // since nothing is in view. The bookmark's fields become the RecoImage that
            // RequestMatches receives, which skips RequestImage but still sets _image and queues
            // RequestImageComplete.
            var trackable = new GameObject(bookmark.Name).AddComponent<LocalTrackableViewModel>();
            CurrentTrackable = trackable;
            VuforiaState = VuforiaState.Lost;
            TargetState = TargetState.Loading;
            _loading = StartCoroutine(RequestMatches(new RecoImage { ID = bookmark.ID, Name = bookmark.Name, Picture = bookmark.Source }, trackable));
        }

        [EventCallback(ApplicationCommand.AddTarget2Album)]
        private IEnumerator OnAddBookmark()
        {
            // The request is created inside SendBookmark, after the sign-in and image checks;
            // adding reports the returned Bookmark, and removing reports the returned ID.
            return SendBookmark(() => new Request.AddBookmark(CurrentUser.ID, _image.ID),
                ApplicationError.AddBookmarkFailed, ApplicationEvent.AddBookmarkComplete, response => response.Bookmark);
        }

        [EventCallback(ApplicationCommand.DeleteTargetFromAlbum)]
        private IEnumerator OnRemoveBookmark()
        {
            return SendBookmark(() => new Request.RemoveBookmark(CurrentUser.ID, _image.ID),
                ApplicationError.RemoveBookmarkFailed, ApplicationEvent.RemoveBookmarkComplete, response => response.ID);
        }

        // A bookmark request for the current image of the signed-in user, then its event or its error.
        private IEnumerator SendBookmark<T>(Func<Messages.Message<T>> send, ApplicationError error, ApplicationEvent complete, Func<T, object> data)
            where T : Messages.Reply<Response.RemoveBookmark.States>, new()
        {
            // With no signed-in user or no known image, nothing is sent and the error is raised at
            // once.
            if (!SignedIn || _image == null)
            {
                RaiseError(error);
                yield break;
            }

            using (var request = send())
            {
                yield return request;

                // Both replies are checked against the RemoveBookmark success state, the state
                // type that the generic constraint requires.
                if (!request.Success || !request.Response.IsValid || request.Response.State != Response.RemoveBookmark.States.Success)
                {
                    Debug.LogError(request.Error != null ? request.Error.Message : request.RawResponse);
                    RaiseError(error);
                    yield break;
                }

                EventDispatcher.QueueEvent(this, complete, data(request.Response));
            }
        }
    }
}

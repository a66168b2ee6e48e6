/*
 * Drives Vuforia image recognition against target collections stored on disk. Each application
 * state change starts a sign-in with the configured credentials and publishes the resulting user.
 * A RemoteCheckComplete event supplies the RemoteMap of hosted assets. When Vuforia enters
 * Tracking before initialization, Initialize loads every dataset folder under the configured root,
 * pairs trackables with ids and cover images from config.info, and attaches a
 * RemoteTrackableViewModel to each matching behaviour. DownloadCollection tears the datasets down
 * so the next Tracking state rebuilds them, and PreviewCollectionImage forces tracking, waits for
 * initialization and announces the previewed id.
 */
using Ixvalin.Cloud;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Request = Ixvalin.ComponentModel.Messages.Request;
using Response = Ixvalin.ComponentModel.Messages.Response;
using Ixvalin.Networking.Policy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine.SceneManagement;
using Vuforia;

namespace Ixvalin.ComponentModel
{
    public sealed class RemoteRecoViewModel : RecognitionViewModel
    {
        /// <summary>
        /// Values filled from configuration: the dataset root folder and the sign-in credentials.
        /// </summary>
        [Configurable("vuforia.remote.root")]
        private string _root;
        [Configurable("vuforia.remote.username")]
        private string _uname;
        [Configurable("vuforia.remote.password")]
        private string _pwd;

        /// <summary>
        /// Set by OnCheckComplete; while it is null, Initialize loads no datasets but still reports
        /// completion and sets Initialized.
        /// </summary>
        private RemoteMap _map;

        /// <summary>
        /// Stops the tracker, waits a frame and then waits until the camera is active again before
        /// restarting it, so tracking never restarts on an inactive camera; nothing happens before
        /// initialization.
        /// </summary>
        protected override System.Collections.IEnumerator OnSwitchCamera()
        {
            if (!Initialized)
            {
                yield break;
            }

            TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
            yield return new UnityEngine.WaitForEndOfFrame();
            while (!CameraDevice.Instance.IsActive()) { yield return null; }
            TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
        }

        protected override System.Collections.IEnumerator OnClose()
        {
            // Idle comes first and lasts one frame while IsPreview is still true, because
            // trackables only unload preview content on Idle when IsPreview is set; clearing
            // IsPreview first would leave that content loaded.
            if (IsPreview)
            {
                VuforiaState = VuforiaState.Idle;
                yield return null;
                IsPreview = false;
            }
            else
            {
                // Outside preview, closing returns to Tracking, which trackables treat as the
                // signal to discard their current content and re-enable detection.
                VuforiaState = VuforiaState.Tracking;
            }
        }

        protected override void OnApplicationStateChanged(ApplicationState state)
        {
            base.OnApplicationStateChanged(state);
            StartCoroutine(SignIn());
        }

        IEnumerator SignIn()
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.SignInBegin);

            // The request's local State is checked before it is yielded; only an invalid user name
            // or password raises an error, and any other non-normal state just ends the coroutine.
            using (var request = new Request.SignIn(_uname, _pwd))
            {
                if (request.State != Request.SignIn.States.Normal)
                {
                    UnityEngine.Debug.LogWarning(request.State);
                    switch (request.State)
                    {
                        case Request.SignIn.States.InvalidUserName:
                            RaiseError(ApplicationError.SignInFailed, Response.SignIn.States.InvalidUserName);
                            break;
                        case Request.SignIn.States.InvalidPassword:
                            RaiseError(ApplicationError.SignInFailed, Response.SignIn.States.InvalidPassword);
                            break;
                    }
                    yield break;
                }

                EventDispatcher.QueueEvent(this, ApplicationEvent.SignInBegin);

                yield return request;
                // Failures map to distinct states: no response gives NoResponse, an unusable body
                // gives InvalidResponse, and otherwise the server's own non-success state is
                // forwarded.
                if (!request.Success)
                {
                    UnityEngine.Debug.LogError(request.Error);
                    RaiseError(ApplicationError.SignInFailed, Response.SignIn.States.NoResponse);
                    yield break;
                }

                var response = request.Response;
                if (!response.IsValid)
                {
                    UnityEngine.Debug.LogError(request.RawResponse);
                    RaiseError(ApplicationError.SignInFailed, Response.SignIn.States.InvalidResponse);
                    yield break;
                }

                if (response.State != Response.SignIn.States.Success)
                {
                    UnityEngine.Debug.LogError(response.State);
                    UnityEngine.Debug.LogError(request.RawResponse);
                    RaiseError(ApplicationError.SignInFailed, response.State);
                    yield break;
                }

                // The completion event is queued before CurrentUser is assigned.
                EventDispatcher.QueueEvent(this, ApplicationEvent.SignInComplete, response.User);
                CurrentUser = response.User;
            }
        }

        protected override void OnVuforiaStateChanged(VuforiaState state)
        {
            base.OnVuforiaStateChanged(state);

            switch (state)
            {
                case VuforiaState.Idle:
                    break;
                case VuforiaState.Tracking:
                    // Datasets are built only on entering Tracking while uninitialized; OnDownload
                    // clears Initialized so the next Tracking rebuilds them.
                    if (!Initialized)
                    {
                        StartCoroutine(Initialize());
                    }
                    break;
                case VuforiaState.Lost:
                    break;
            }
        }

        [EventCallback(ApplicationEvent.RemoteCheckComplete)]
        private void OnCheckComplete(RemoteMap map)
        {
            // Kept for the next Initialize run, which uses its Host and Assets to give each
            // trackable an asset URL.
            _map = map;
        }

        [EventCallback(ApplicationCommand.DownloadCollection)]
        private void OnDownload()
        {
            // Does nothing unless initialized; otherwise it stops the tracker, destroys every
            // trackable behaviour and then every dataset.
            if (Initialized)
            {
                Initialized = false;
                var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
                if (tracker.IsActive)
                {
                    tracker.Stop();
                }
                var manager = TrackerManager.Instance.GetStateManager();
                // Trackables are copied to an array first, so the loop below destroys behaviours
                // without enumerating the collection it changes.
                var trackables = manager.GetTrackableBehaviours().Select(b => b.Trackable).ToArray();
                foreach (var trackable in trackables)
                {
                    manager.DestroyTrackableBehavioursForTrackable(trackable, true);
                }
                tracker.DestroyAllDataSets(false);
            }
        }

        [EventCallback(ApplicationCommand.PreviewCollectionImage)]
        IEnumerator OnPreview(string id)
        {
            // A second preview request while one is active is ignored with a warning.
            if (IsPreview)
            {
                UnityEngine.Debug.LogWarning("Collection preview is already being loaded");
                yield break;
            }

            EventDispatcher.QueueEvent(this, ApplicationEvent.Resumed);

            IsPreview = true;

            // Forcing Tracking starts Initialize through OnVuforiaStateChanged if needed; the loop
            // below then waits frame by frame until it sets Initialized.
            VuforiaState = VuforiaState.Tracking;
            yield return null;

            if (!Initialized)
            {
                while (!Initialized)
                {
                    yield return null;
                }
            }

            // Trackables enable only the target whose tid equals this id; the switch to Lost
            // follows after.
            EventDispatcher.QueueEvent(this, ApplicationEvent.PreviewImageComplete, id);

            VuforiaState = VuforiaState.Lost;
        }

        private IEnumerator Initialize()
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.RecognitionInitializeBegin);
            // Half-second pause after announcing the start, before touching the tracker.
            yield return new UnityEngine.WaitForSeconds(0.5f);

            if (_map != null)
            {
                var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
                if (tracker.IsActive)
                {
                    tracker.Stop();
                }
                yield return new UnityEngine.WaitForEndOfFrame();

                var idmap = new Dictionary<int, string>();
                var covermap = new Dictionary<int, string>();
                // CreateDirectory returns the folder whether or not it existed, so a missing root
                // yields an empty folder and no datasets.
                var root = Directory.CreateDirectory(Path.GetFullPath(WWW.ResolvePath(_root)));
                var dirs = root.GetDirectories();
                // Each subfolder is one dataset, loaded from its first XML file by absolute path.
                foreach (var dir in dirs)
                {
                    var xml = dir.GetFiles("*.xml").First();
                    var set = tracker.CreateDataSet();
                    // A dataset that fails to load or activate is destroyed and its folder
                    // skipped.
                    if (!set.Load(xml.FullName, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
                    {
                        UnityEngine.Debug.LogError("Failed to load dataset: " + xml.FullName);
                        tracker.DestroyDataSet(set, true);
                        continue;
                    }
                    if (!tracker.ActivateDataSet(set))
                    {
                        UnityEngine.Debug.LogError("Failed to active dataset: " + xml.FullName);
                        tracker.DestroyDataSet(set, true);
                        continue;
                    }

                    // config.info is optional; without it the dataset stays active but its
                    // trackables get no idmap entry, so the setup loop below never configures
                    // them.
                    var config = new FileInfo(Path.Combine(xml.DirectoryName, "config.info"));
                    if (config.Exists)
                    {
                        var doc = new XmlDocument();
                        doc.Load(config.FullName);
                        var trackables = set.GetTrackables().ToArray();
                        for (int i = 0; i < trackables.Length;i++ )
                        {
                            // XPath positions are 1-based, so trackable i pairs with
                            // ImageTarget[i+1], e.g. i = 0 reads ImageTarget[1]; on a missing node
                            // or name mismatch the dataset is destroyed and its remaining
                            // trackables skipped.
                            var target = doc.SelectSingleNode(string.Format("QCARInfo/TargetSet/ImageTarget[{0}]", (i + 1)));
                            if (target == null || target.Attributes == null || target.Attributes["name"].Value != trackables[i].Name)
                            {
                                tracker.DestroyDataSet(set, true);
                                break;
                            }
                            
                            idmap.Add(trackables[i].ID, target.Attributes["targetId"].Value);
                            var cover = Path.Combine(xml.DirectoryName, trackables[i].Name + "_scaled.jpg");
                            if (!File.Exists(cover))
                            {
                                cover = Path.ChangeExtension(cover, "png");
                            }
                            covermap.Add(trackables[i].ID, "file://" + cover);
                        }
                    }
                }

                yield return new UnityEngine.WaitForEndOfFrame();
                foreach (var behaviour in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
                {
                    // Only behaviours still carrying the default name "New Game Object" with an
                    // idmap entry are set up; renaming them to the trackable name keeps later runs
                    // from setting them up twice.
                    if (behaviour.name != "New Game Object" || !idmap.ContainsKey(behaviour.Trackable.ID))
                    {
                        continue;
                    }
                    behaviour.gameObject.AddComponent<TurnOffBehaviour>();
                    behaviour.name = behaviour.Trackable.Name;
                    var trackable = behaviour.gameObject.AddComponent<RemoteTrackableViewModel>();

                    trackable.uid = behaviour.Trackable.ID;
                    trackable.tid = idmap[behaviour.Trackable.ID];
                    trackable.cover = covermap[behaviour.Trackable.ID];
                    // The first asset whose Targets contain this tid supplies the bundle URL,
                    // built as Host plus File; with no match, asset stays null and the trackable's
                    // Load logs a warning and stops.
                    var asset = _map.Assets.FirstOrDefault(a => a.Targets.Contains(trackable.tid));
                    if (asset != null)
                    {
                        trackable.asset = WWW.ResolveUrl(_map.Host + asset.File);
                    }
                }

                yield return new UnityEngine.WaitForEndOfFrame();
                // A tracker start failure is only logged; initialization still completes.
                if (!tracker.IsActive && !tracker.Start())
                {
                    UnityEngine.Debug.LogError("Failed to start tracker");
                }
            }

            yield return new UnityEngine.WaitForEndOfFrame();

            EventDispatcher.QueueEvent(this, ApplicationEvent.RecognitionInitializeComplete);

            // Set after the completion event is queued; OnPreview's wait loop resumes once this is
            // true.
            Initialized = true;
        }
    }
}

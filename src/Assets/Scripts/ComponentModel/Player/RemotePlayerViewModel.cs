/*
 * Plays a video from a URL on this object's own material. Start looks up a cached local file for
 * the URL and, if none exists, downloads it while mirroring progress into LoadingProgress. It then
 * configures and loads a MediaPlayerCtrl on the same GameObject and marks the view model ready.
 * Play, pause and stop forward to that controller, and Update pushes the playback fraction into
 * Progress. A double tap broadcasts PlayInFullScreen, and any other instance that receives the
 * command pauses itself if it is playing.
 */
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Networking.Policy;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel
{
    public sealed class RemotePlayerViewModel : MediaPlayerViewModel, EventSystem.ICommander<ApplicationCommand>
    {
        [SerializeField]
        private string _url;
        [SerializeField]
        private bool _autoPlay;
        [SerializeField]
        private bool _loop;

        private bool _isLoading;
        private float _loadingProgress;
        /// <summary>
        /// Stays false until Start has loaded the player and attached gestures; the base class
        /// reads it through Ready.
        /// </summary>
        private bool _ready;
        private bool _failed;

        [SerializeField]
        private bool _supportFullscreen = true;

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            private set
            {
                if (_isLoading == value)
                {
                    return;
                }
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public float LoadingProgress
        {
            get
            {
                return _loadingProgress;
            }
            private set
            {
                // Approximate comparison keeps tiny float differences between progress callbacks
                // from raising redundant change notifications.
                if (Mathf.Approximately(_loadingProgress, value))
                {
                    return;
                }
                _loadingProgress = value;
                OnPropertyChanged("LoadingProgress");
            }
        }

        public bool Failed
        {
            get
            {
                return _failed;
            }
            private set
            {
                if (_failed == value)
                {
                    return;
                }
                // Any change to Failed, even back to false, clears IsLoading first, so listeners
                // see IsLoading change before Failed.
                IsLoading = false;
                _failed = value;
                OnPropertyChanged("Failed");
            }
        }

        protected override bool Ready
        {
            get
            {
                return _ready;
            }
        }

        protected override System.Collections.IEnumerator Start()
        {
            // Reset on every run so the base class never sees a stale ready state while a new load
            // is in progress.
            _ready = false;
            if (string.IsNullOrEmpty(_url))
            {
                Debug.LogWarning("Empty source url");
                Failed = true;
                yield break;
            }

            string file;
            // When a cached file already exists, the whole download block is skipped and that path
            // is used directly.
            if (!Networking.Policy.WWW.GetCacheUrl(_url, out file))
            {
                IsLoading = true;

                using (var www = new Networking.Policy.WWW(_url, true))
                {
                    www.ProgressChanged += (progress) =>
                    {
                        LoadingProgress = progress;
                    };
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError(www.error);
                        Failed = true;
                        yield break;
                    }

                    // The path handed to the player always comes from a cache lookup, so after a
                    // successful download the cache is queried again; a miss there counts as
                    // failure.
                    if (!Networking.Policy.WWW.GetCacheUrl(_url, out file))
                    {
                        Debug.LogError("failed to retrieve " + _url);
                        Failed = true;
                        yield break;
                    }
                }

                IsLoading = false;
            }

            // Reuses a MediaPlayerCtrl already on this GameObject, otherwise adds one.
            var player = GetComponent<MediaPlayerCtrl>() ?? gameObject.AddComponent<MediaPlayerCtrl>();
            player.m_strFileName = file;
            player.m_bAutoPlay = _autoPlay;
            player.m_bLoop = _loop;
            // The controller's own fullscreen mode is turned off, and video renders onto this
            // GameObject; fullscreen is requested instead through the double-tap command.
            player.m_bFullScreen = false;
            player.m_TargetMaterial = new GameObject[] { gameObject };
            player.Load(file);
            AttachGesture();
            // Set last, so Ready only turns true once the file is loaded and gestures are
            // attached.
            _ready = true;
        }

        public override bool AutoPlay
        {
            get { return _autoPlay; }
        }

        public override bool Loop
        {
            get { return _loop; }
        }

        protected override bool SupportDoubleTap
        {
            get { return _supportFullscreen; }
        }

        /// <summary>
        /// These overrides assume Start has already put a MediaPlayerCtrl on this GameObject.
        /// </summary>
        protected override void OnPlay()
        {
            GetComponent<MediaPlayerCtrl>().Play();
        }

        protected override void OnPause()
        {
            GetComponent<MediaPlayerCtrl>().Pause();
        }

        protected override void OnStop()
        {
            GetComponent<MediaPlayerCtrl>().Stop();
        }

        protected override void OnDoubleTapped(object sender, System.EventArgs e)
        {
            EventDispatcher.SendCommand(this, ApplicationCommand.PlayInFullScreen, this);
        }

        private void Update()
        {
            if (IsPlaying)
            {
                var player = GetComponent<MediaPlayerCtrl>();
                // Playback fraction is seek position over duration, for example 30000 of 120000
                // gives 0.25; multiplying by 1f makes the division floating-point even for integer
                // values.
                Progress = 1f * player.GetSeekPosition() / player.GetDuration();
            }
        }

        [EventCallback(ApplicationCommand.PlayInFullScreen)]
        private void OnPlayInFullScreen(MediaPlayerViewModel player)
        {
            // The sender keeps playing, while every other receiving instance that is playing
            // pauses.
            if (player != this && IsPlaying)
            {
                Pause();
            }
        }
    }
}

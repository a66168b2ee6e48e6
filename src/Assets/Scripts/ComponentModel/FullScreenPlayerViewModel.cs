/*
 * Follows one MediaPlayerViewModel at a time. PlayInFullScreen detaches any previous player,
 * subscribes to the new one's ProgressChanged and copies its video texture and progress; Quit
 * detaches and hides the view. Detaching first keeps an earlier player's progress events from
 * updating this view. IsPlaying reads the attached player directly and raises no change
 * notification of its own.
 */
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;

namespace Ixvalin.ComponentModel
{
    // Full-screen player: shows the video of the double-tapped player with its progress, toggles and quits it.
    public sealed class FullScreenPlayerViewModel : ViewModel
    {
        #region Private fields

        private MediaPlayerViewModel _player;
        private Texture _videoTexture;
        private float _progress;
        private bool _isVisible;

        #endregion

        #region Public properties

        public Texture VideoTexture
        {
            get { return _videoTexture; }
            private set
            {
                if (_videoTexture == value) return;
                _videoTexture = value;
                OnPropertyChanged();
            }
        }

        public float Progress
        {
            get { return _progress; }
            private set
            {
                // The approximate comparison keeps tiny float differences from each raising a
                // notification.
                if (Mathf.Approximately(_progress, value)) return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsPlaying
        {
            // False with no player, or with one whose object is destroyed, through Unity's object
            // bool check.
            get { return _player && _player.IsPlaying; }
        }

        #endregion

        #region Event handlers

        [EventCallback(ApplicationCommand.PlayInFullScreen)]
        private void OnPlayInFullScreen(MediaPlayerViewModel player)
        {
            Detach();
            _player = player;
            _player.ProgressChanged += OnProgressChanged;
            // The texture comes from the MediaPlayerCtrl component on the player's own object.
            VideoTexture = player.GetComponent<MediaPlayerCtrl>().GetVideoTexture();
            Progress = player.Progress;
            IsVisible = true;
        }

        [EventCallback(ApplicationCommand.ToggleFullScreenPlayer)]
        private void OnToggle()
        {
            if (!_player) return;
            if (_player.IsPlaying)
                _player.Pause();
            else
                _player.Play();
        }

        [EventCallback(ApplicationCommand.QuitFullScreenPlayer)]
        private void OnQuit()
        {
            Detach();
            VideoTexture = null;
            IsVisible = false;
        }

        private void OnProgressChanged(float progress)
        {
            Progress = progress;
        }

        private void Detach()
        {
            if (_player != null)
                _player.ProgressChanged -= OnProgressChanged;
            // _player is cleared in every case, so OnToggle does nothing until the next
            // PlayInFullScreen.
            _player = null;
        }

        #endregion
    }
}

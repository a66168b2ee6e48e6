/*
 * Holds one recommended album for display and downloads its icon as a thumbnail texture. Assigning
 * a different Album raises a change notice and restarts the download. The coroutine for any
 * earlier album is stopped and disposed before a new one starts. ThumbTexture is set only from
 * that coroutine, once the request finishes without error.
 */
using System.Collections;
using UnityEngine;
using WWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.ComponentModel
{
    public sealed class AlbumViewModel : ViewModel
    {
        #region Private fields

        private RecoAlbum _album;
        private Texture2D _thumbTexture;
        /// <summary>
        /// Keeps the running download enumerator so UpdateTexture can dispose it when a new album
        /// replaces the old one.
        /// </summary>
        private IEnumerator _download;
        private bool _isSelected;

        #endregion


        #region Constructors

        public AlbumViewModel() { }

        #endregion


        #region Public properties

        public RecoAlbum Album
        {
            get { return _album; }

            set
            {
                if (_album == value)
                    return;

                _album = value;

                OnPropertyChanged("Album");
                UpdateTexture();
            }
        }

        public Texture2D ThumbTexture
        {
            get { return _thumbTexture; }

            private set
            {
                if (_thumbTexture == value)
                    return;

                _thumbTexture = value;
                OnPropertyChanged("ThumbTexture");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        #endregion


        #region Private routines

        private void UpdateTexture()
        {
            // Stopping every coroutine on this component keeps a slower, earlier download from
            // overwriting the new album's thumbnail. Disposing the suspended iterator then runs
            // its using block's cleanup for the old request. A null Album starts nothing and
            // leaves the previous thumbnail in place.
            StopAllCoroutines();
            if (_download != null)
                ((System.IDisposable)_download).Dispose();
            if (Album != null)
                StartCoroutine(_download = DownloadTexture());
        }

        private IEnumerator DownloadTexture()
        {
            using (WWW www = new WWW(Album.Icon, true))
            {
                yield return www;

                // A null or empty error means success. On failure the current thumbnail is kept
                // and the error is only logged.
                if (string.IsNullOrEmpty(www.error))
                    ThumbTexture = www.texture;
                else
                    Debug.LogError(www.error);
            }
        }

        #endregion
    }
}

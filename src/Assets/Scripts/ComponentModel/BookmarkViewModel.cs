/*
 * Shows one bookmark and downloads its Source URL as a thumbnail texture. Setting a different
 * Bookmark raises a change notice and restarts the download. Running coroutines are stopped and
 * the previous enumerator is disposed first, so only the newest download sets ThumbTexture. On
 * success the previous thumbnail texture is destroyed before the new one is assigned.
 */
using System.Collections;
using UnityEngine;
using WWW = Ixvalin.Networking.Policy.WWW;

namespace Ixvalin.ComponentModel
{
    public sealed class BookmarkViewModel : ViewModel
    {
        #region Private fields

        private Bookmark _bookmark;
        private Texture2D _thumbTexture;
        private IEnumerator _download;

        #endregion


        #region Constructors

        public BookmarkViewModel() { }

        #endregion


        #region Public properties

        public Bookmark Bookmark
        {
            get { return _bookmark; }

            set
            {
                if (_bookmark == value)
                    return;

                _bookmark = value;

                OnPropertyChanged("Bookmark");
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

        #endregion


        #region Private routines

        private void UpdateTexture()
        {
            // Stopping all coroutines keeps an earlier download from finishing after the switch.
            // Disposing the suspended iterator runs its using block's cleanup for that request.
            StopAllCoroutines();
            if (_download != null)
                ((System.IDisposable)_download).Dispose();
            StartCoroutine(_download = DownloadTexture());
        }

        private IEnumerator DownloadTexture()
        {
            using (WWW www = new WWW(Bookmark.Source, true))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    // The replaced texture is destroyed right away rather than left unreferenced.
                    // On error the old thumbnail is kept and only the error is logged.
                    if (ThumbTexture)
                        Destroy(ThumbTexture);
                    ThumbTexture = www.texture;
                }
                else
                    Debug.LogError(www.error);
            }
        }

        #endregion
    }
}

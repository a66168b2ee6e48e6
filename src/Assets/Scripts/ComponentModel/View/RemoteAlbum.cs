/*
 * Renders one album tile: a title and a cover downloaded from the item's Cover address, a state
 * indicator, a progress label and a mask. Each state change swaps the indicator sprite and toggles
 * the progress label, the mask and whether the cover catches raycasts. A click sends a download
 * command for Downloadable or Updatable albums and an open command for UpToDate ones, passing the
 * item. The downloaded cover texture belongs to this view and is destroyed when a newer one
 * replaces it.
 */
namespace Ixvalin.ComponentModel.View
{
    using System;
    using System.Collections;
    using EventSystem;
    using static IxbeNix.Tween.EasingCurve;
    using WWW = Networking.Policy.WWW;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(RemoteAlbumViewModel))]
    public sealed class RemoteAlbum : View<RemoteAlbumViewModel>
    {
        [SerializeField]
        private Text _title;

        [SerializeField]
        private RawImage _image;

        [SerializeField]
        private Sprite _downloadable;

        [SerializeField]
        private Sprite _updatable;

        [SerializeField]
        private Sprite _uptodate;

        [SerializeField]
        private Image _indicator;

        [SerializeField]
        private GameObject _progress;

        [SerializeField]
        private Text _progressText;

        [SerializeField]
        private GameObject _mask;

        /// <summary>
        /// Texture from the last successful download; it is kept so it can be destroyed once a new
        /// cover arrives.
        /// </summary>
        private Texture2D _cover;

        [PropertyChangedCallback("State")]
        private void OnStateChanged()
        {
            switch (Context.State)
            {
                    // None leaves every element exactly as it was.
                    case AlbumState.None:
                        break;
                    case AlbumState.Downloadable:
                        _indicator.sprite = _downloadable;
                        _indicator.enabled = true;
                        _progress.SetActive(false);
                        _mask.SetActive(true);
                        _image.raycastTarget = true;
                        break;
                    case AlbumState.Updatable:
                        _indicator.sprite = _updatable;
                        _indicator.enabled = true;
                        _progress.SetActive(false);
                        _mask.SetActive(true);
                        _image.raycastTarget = true;
                        break;
                    // While downloading, the indicator is hidden, the progress label is shown and
                    // the cover stops catching raycasts.
                    case AlbumState.Downloading:
                        _indicator.enabled = false;
                        _progress.SetActive(true);
                        _mask.SetActive(true);
                        _image.raycastTarget = false;
                        break;
                    case AlbumState.UpToDate:
                        _indicator.sprite = _uptodate;
                        _indicator.enabled = true;
                        _progress.SetActive(false);
                        _mask.SetActive(false);
                        _image.raycastTarget = true;
                        break;
                    // Any enum value without a case throws instead of leaving the tile
                    // half-updated.
                    default:
                        throw new ArgumentOutOfRangeException();
            }
        }

        [PropertyChangedCallback("Item")]
        private IEnumerator OnItemChanged()
        {
            if (Context.Item != null)
            {
                _title.text = Context.Item.Title;

                // WWW here is the type aliased from Networking.Policy; the using block disposes
                // the request after its texture has been taken.
                using (var www = new WWW(Context.Item.Cover, true))
                {
                    yield return www;
                    // On error, only the message is logged and the previous cover stays in place.
                    if (!string.IsNullOrEmpty(www.error))
                        Debug.LogError(www.error);
                    else
                    {
                        // The old texture is destroyed before it is replaced, so repeated item
                        // changes do not pile up textures.
                        if (_cover)
                            Destroy(_cover);
                        _image.texture = _cover = www.texture;
                        // Multiplying by 1f forces float division; for example, a 1024x768 cover
                        // gives 1.333, whereas integer division would give 1.
                        _image.GetComponent<AspectRatioFitter>().aspectRatio = (1f * _image.texture.width) / _image.texture.height;
                    }
                }
            }
        }

        [PropertyChangedCallback("Progress")]
        private void OnProgressChanged()
        {
            // Same bare-percentage format as elsewhere: 0.5 displays as "50".
            _progressText.text = Context.Progress.ToString("P0").TrimEnd('%');
        }

        public void OnClick()
        {
            // Downloading and None have no case here, so clicks during a download or with no state
            // do nothing.
            switch (Context.State)
            {
                case AlbumState.None:
                    break;
                case AlbumState.Downloadable:
                case AlbumState.Updatable:
                    EventDispatcher.SendCommand(this, ApplicationCommand.DownloadCollection, Context.Item);
                    break;
                case AlbumState.UpToDate:
                    EventDispatcher.SendCommand(this, ApplicationCommand.OpenCollection, Context.Item);
                    break;
            }
        }

    }
}

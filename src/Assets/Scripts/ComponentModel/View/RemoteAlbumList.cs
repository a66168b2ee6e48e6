/*
 * Fills a layout group with one RemoteAlbum tile for each entry in the view model's Items. The
 * tile prefab is loaded asynchronously on first use and then cached. The existing tiles are
 * destroyed on every change, and the list hides when an item is selected or a preview starts.
 */
namespace Ixvalin.ComponentModel.View
{
    using System.Collections;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(RemoteAlbumListViewModel))]
    public sealed class RemoteAlbumList : UIView<RemoteAlbumListViewModel>
    {
        [SerializeField]
        private LayoutGroup _list;

        private GameObject _prefab;

        [PropertyChangedCallback("Items")]
        private IEnumerator OnItemsChanged()
        {
            // The old tiles go first, so an empty or null Items leaves the list cleared.
            foreach (Transform child in _list.transform)
                Destroy(child.gameObject);
            
            if (Context.Items != null && Context.Items.Length > 0)
            {
                if (!_prefab)
                {
                    // Only the first fill waits on Resources.LoadAsync; later fills reuse the
                    // cached prefab.
                    var request = Resources.LoadAsync<GameObject>("Views/RemoteAlbum");
                    yield return request;
                    _prefab = request.asset as GameObject;
                }
                
                // If the load produced no GameObject, no tiles are created, and _prefab stays
                // null, so the next change tries again.
                if (_prefab)
                {
                    foreach (var item in Context.Items)
                    {
                        var go = Instantiate(_prefab);
                        go.transform.SetParent(_list.transform, false);
                        // Handing the item to the tile's view model is all that is done here;
                        // RemoteAlbum has an Item callback that sets the title and fetches the
                        // cover.
                        go.GetComponent<RemoteAlbumViewModel>().Item = item;
                    }
                }
            }
        }

        [PropertyChangedCallback("SelectedItem")]
        private void OnSelectedItemChanged()
        {
            Hide();
        }

        [PropertyChangedCallback("IsPreview")]
        private void OnPreviewStateChanged()
        {
            if (Context.IsPreview)
                Hide();
        }


    }
}

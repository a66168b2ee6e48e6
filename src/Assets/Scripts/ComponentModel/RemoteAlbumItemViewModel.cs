/*
 * Shows the album chosen by the open-collection command. The setter always notifies, so reopening
 * the same album still refreshes bound views.
 */
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel
{
    public sealed class RemoteAlbumItemViewModel : VuforiaViewModel
    {
        private RemoteAlbum _item;

        public RemoteAlbumItemViewModel()
        {
        }

        public RemoteAlbum Item
        {
            get { return _item; }
            private set
            {
                _item = value;
                OnPropertyChanged();
            }
        }

        [EventCallback(ApplicationCommand.OpenCollection)]
        private void OnOpenCollection(RemoteAlbum item)
        {
            Item = item;
        }
    }
}

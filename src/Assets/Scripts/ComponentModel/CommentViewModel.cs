/*
 * Holds a single CommentItem for binding; assigning the item it already holds raises no
 * notification, and any other value raises one for Item.
 */
namespace Ixvalin.ComponentModel
{
    // One comment in the Comments list (prefab Views/Comment).
    public sealed class CommentViewModel : ViewModel
    {
        #region Private fields

        private CommentItem _item;

        #endregion


        #region Constructors

        public CommentViewModel() { }

        #endregion


        #region Public properties

        public CommentItem Item
        {
            get { return _item; }

            set
            {
                if (_item == value)
                    return;

                _item = value;
                OnPropertyChanged("Item");
            }
        }

        #endregion
    }
}

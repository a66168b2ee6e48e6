/*
 * Holds the popup context to display. The ShowPopup command writes it through the private setter,
 * which notifies only when a different context arrives.
 */
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel
{
    public sealed class PopupViewModel: ViewModel
    {
        private PopupContext _context;

        public PopupViewModel()
        {
        }

        public PopupContext Context
        {
            get { return _context; }
            [EventCallback(ApplicationCommand.ShowPopup)]
            private set
            {
                if (_context == value) return;
                _context = value;
                OnPropertyChanged();
            }
        }
    }
}

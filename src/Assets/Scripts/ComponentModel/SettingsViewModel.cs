/*
 * Exposes the WWW cache size for binding and a command that clears the cache and signals the size
 * change.
 */
#region Using Directives

using Ixvalin.Networking.Policy;

#endregion

namespace Ixvalin.ComponentModel
{
    public sealed class SettingsViewModel : ViewModel
    {
        #region Constructors

        public SettingsViewModel()
        {
        }

        #endregion

        #region Properties

        public long CacheSize
        {
            // Read from WWW on every access and never stored.
            get { return WWW.GetCacheSize(); }
        }

        #endregion

        #region Public Methods

        public void ClearCache()
        {
            WWW.ClearCache();
            // The size is not stored, so this notification makes bindings read the new value.
            OnPropertyChanged("CacheSize");
        }

        #endregion
    }
}

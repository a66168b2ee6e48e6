/*
 * Base for view models that share one application state and one signed-in user across all
 * instances, because both live in static fields. The protected setters change the shared value and
 * queue an event through EventDispatcher instead of notifying directly. The virtual handlers,
 * tagged for those events, raise the property-change notice. Errors are likewise queued as events
 * that carry an ErrorContext.
 */
using JetBrains.Annotations;
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel
{
    /// <summary>
    /// Derived ViewModels can access CurrentUser and ApplicationState
    /// </summary>
    public abstract class ApplicationViewModel : ViewModel, IEventSource<ApplicationEvent>
    {
        #region Global states

        private static ApplicationState _applicationState;
        private static User _currentUser;
        /// <summary>
        /// Holds the state from before the most recent real change. Setting the same state again
        /// leaves it untouched.
        /// </summary>
        private static ApplicationState _lastApplicationState;

        public static ApplicationState LastApplicationState
        {
            get { return _lastApplicationState; }
        }

        #endregion

        
        #region Constructors

        protected ApplicationViewModel() { }

        #endregion


        #region Public properties

        public ApplicationState ApplicationState
        {
            get { return _applicationState; }

            protected set
            {
                if (_applicationState == value)
                    return;

                // The previous state is saved before it is overwritten, so LastApplicationState
                // trails by exactly one change. Example: setting A and then B leaves
                // LastApplicationState at A.
                _lastApplicationState = _applicationState;
                _applicationState = value;

                // The change is queued as an event rather than announced here. The property-change
                // notice comes later, from OnApplicationStateChanged.
                EventDispatcher.QueueEvent(this, ApplicationEvent.ApplicationStateChanged, ApplicationState);
            }
        }

        public User CurrentUser
        {
            get { return _currentUser; }

            protected set
            {
                if (_currentUser == value)
                    return;

                // Setting null makes SignedIn false.
                _currentUser = value;

                EventDispatcher.QueueEvent(this, ApplicationEvent.CurrentUserChanged, CurrentUser);
            }
        }

        public bool SignedIn
        {
            get { return CurrentUser != null; }
        }

        #endregion


        #region Protected routines

        [EventCallback(ApplicationEvent.ApplicationStateChanged)]
        protected virtual void OnApplicationStateChanged(ApplicationState state)
        {
            OnPropertyChanged("ApplicationState");
        }

        [EventCallback(ApplicationEvent.CurrentUserChanged)]
        protected virtual void OnCurrentUserChanged([CanBeNull] User user)
        {
            OnPropertyChanged("CurrentUser");
        }

        /// <summary>
        /// The data value travels inside ErrorContext together with the error code.
        /// </summary>
        protected void RaiseError(ApplicationError error, object data)
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.ApplicationErrorRaised,
                new ErrorContext(error, data));
        }

        protected void RaiseError(ApplicationError error)
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.ApplicationErrorRaised,
                new ErrorContext(error));
        }

        #endregion
    }
}

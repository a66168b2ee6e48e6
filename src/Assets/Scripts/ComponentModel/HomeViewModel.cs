/*
 * Turns home-screen commands into state and events: StartTracking sets VuforiaState to Tracking
 * through the base class, while PauseCamera and ResumeCamera only queue the Paused and Resumed
 * events for other listeners to act on.
 */
using Ixvalin.ComponentModel.EventSystem;

namespace Ixvalin.ComponentModel
{
    // Home screen: a tap starts tracking; the camera behind the home view pauses and resumes.
    public sealed class HomeViewModel : VuforiaViewModel
    {
        #region Constructors

        public HomeViewModel() { }

        #endregion

        #region Event handlers

        [EventCallback(ApplicationCommand.StartTracking)]
        private void OnStartTracking()
        {
            VuforiaState = VuforiaState.Tracking;
        }

        [EventCallback(ApplicationCommand.PauseCamera)]
        private void OnPauseCamera()
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.Paused);
        }

        [EventCallback(ApplicationCommand.ResumeCamera)]
        private void OnResumeCamera()
        {
            EventDispatcher.QueueEvent(this, ApplicationEvent.Resumed);
        }

        #endregion
    }
}

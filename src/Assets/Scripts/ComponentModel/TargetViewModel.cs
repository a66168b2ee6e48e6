/*
 * Shares one target state and one current trackable across all instances through static fields.
 * The setters ignore unchanged values and queue an application event. The event callbacks then
 * raise PropertyChanged, so notification happens when the dispatcher delivers the event, not
 * inside the setter.
 */
#region Using Directives

using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;

#endregion

namespace Ixvalin.ComponentModel
{
    public abstract class TargetViewModel : VuforiaViewModel
    {
        #region Fields

        /// <summary>
        /// Static, so every TargetViewModel subclass reads and writes the same values.
        /// </summary>
        private static TargetState _targetState;
        private static TrackableViewModel _currentTrackable;

        #endregion

        #region Constructors

        protected TargetViewModel()
        {
        }

        #endregion

        #region Properties

        public TargetState TargetState
        {
            get { return _targetState; }
            protected set
            {
                if (_targetState == value)
                {
                    return;
                }

                _targetState = value;
                EventDispatcher.QueueEvent(this, ApplicationEvent.TargetStateChanged, TargetState);
            }
        }

        public TrackableViewModel CurrentTrackable
        {
            get { return _currentTrackable; }
            protected set
            {
                if (_currentTrackable == value)
                {
                    return;
                }

                _currentTrackable = value;
                EventDispatcher.QueueEvent(this, ApplicationEvent.CurrentTrackableChanged, CurrentTrackable);
            }
        }

        #endregion

        #region EventListener Methods

        /// <summary>
        /// PropertyChanged for TargetState is raised here, not in the setter.
        /// </summary>
        [EventCallback(ApplicationEvent.TargetStateChanged)]
        protected virtual void OnTargetStateChanged(TargetState state)
        {
            OnPropertyChanged("TargetState");
        }

        [EventCallback(ApplicationEvent.CurrentTrackableChanged)]
        protected virtual void OnCurrentTrackableChanged(TrackableViewModel trackable)
        {
            OnPropertyChanged("CurrentTrackable");
        }

        #endregion
    }
}

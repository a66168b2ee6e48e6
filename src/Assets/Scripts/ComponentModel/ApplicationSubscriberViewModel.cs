/*
 * Exposes tracking state and the camera and trackable transforms to bindings. It turns Vuforia
 * state changes into two UnityEvents assigned in the inspector: one fires on Tracked, the other on
 * Lost, and other states fire nothing. The override is sealed, so subclasses react through these
 * events instead.
 */
using UnityEngine.Events;
using UnityEngine;

namespace Ixvalin.ComponentModel
{
    public abstract class ApplicationSubscriberViewModel : TargetViewModel
    {
        #region Unity configuration fields
        
        [SerializeField]
        private UnityEvent _onTracked;
        
        [SerializeField]
        private UnityEvent _onLost;
        
        #endregion


        
        #region Constructors

        protected ApplicationSubscriberViewModel() { }

        #endregion


        #region Public properties

        public bool IsTracked
        {
            get { return VuforiaState == VuforiaState.Tracked; }
        }

        public Transform CenterTransform
        {
            get { return Camera.main.transform; }
        }

        /// <summary>
        /// Precondition: a trackable is current. This property reads CurrentTrackable with no null
        /// check.
        /// </summary>
        public Transform ParentTransform
        {
            get { return CurrentTrackable.transform; }
        }

        #endregion


        #region Protected routines

        protected sealed override void OnVuforiaStateChanged(VuforiaState state)
        {
            switch (state)
            {
                case VuforiaState.Tracked:
                    _onTracked.Invoke();
                    break;

                case VuforiaState.Lost:
                    _onLost.Invoke();
                    break;
            }
        }

        #endregion
    }
}

/*
 * Password-reset form that sends a reset command with the entered email address. A rightward swipe
 * inside the boundary acts as a press of the back button.
 */
namespace Ixvalin.ComponentModel.View
{
    using EventSystem;
    using static IxbeNix.Tween.EasingCurve;
    using Messages.Request;
    using UnityEngine;
    using UnityEngine.UI;

    public class ResetPassword : UISwipeView
    {
        [SerializeField]
        private InputField _email;

        [SerializeField]
        private Button _back;

        protected override AlphaType AlphaTransition
        {
            get { return AlphaType.DirectBeforeShowDirectAfterHide; }
        }

        protected override void OnSwipe(bool inBoundary, bool right)
        {
            // A right swipe inside the boundary invokes the back button's click event and runs all
            // of its listeners; left swipes and swipes outside the boundary do nothing.
            if (inBoundary)
            {
                if (right)
                    _back.onClick.Invoke();
            }
        }

        public void SendResetPassword()
        {
            // The email text is sent exactly as typed; nothing in this class checks it.
            EventDispatcher.SendCommand(this, ApplicationCommand.ResetPassword, new Messages.Request.ResetPassword(_email.text));
        }
    }
}

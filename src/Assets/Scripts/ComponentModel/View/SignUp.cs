/*
 * Sign-up form that sends the user name, email, password and confirmation as a UserSignUp command.
 * A rightward swipe inside the boundary acts as a press of the back button.
 */
namespace Ixvalin.ComponentModel.View
{
    using EventSystem;
    using static IxbeNix.Tween.EasingCurve;
    using Messages.Request;
    using UnityEngine;
    using UnityEngine.UI;

    public class SignUp : UISwipeView
    {
        [SerializeField]
        private InputField _userName;

        [SerializeField]
        private InputField _email;

        [SerializeField]
        private InputField _password;

        [SerializeField]
        private InputField _confirmPassword;

        [SerializeField]
        private Button _back;

        protected override AlphaType AlphaTransition
        {
            get { return AlphaType.DirectBeforeShowDirectAfterHide; }
        }

        protected override void OnSwipe(bool inBoundary, bool right)
        {
            if (inBoundary)
            {
                // Invoking the back button's click event runs the same listeners as a real tap.
                if (right)
                    _back.onClick.Invoke();
            }
        }

        public void SendSignUp()
        {
            // The password and its confirmation are sent separately; this class does not compare
            // them.
            EventDispatcher.SendCommand(this, ApplicationCommand.UserSignUp, new Messages.Request.SignUp(_userName.text, _email.text, _password.text, _confirmPassword.text));
        }
    }
}

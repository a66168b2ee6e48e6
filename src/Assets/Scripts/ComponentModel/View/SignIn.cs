/*
 * Sign-in form that sends the account and password as a UserSignIn command. Showing the form hides
 * the header and stops it from catching input, and a rightward swipe inside the boundary hides the
 * content.
 */
namespace Ixvalin.ComponentModel.View
{
    using EventSystem;
    using static IxbeNix.Tween.EasingCurve;
    using IxbeNix.Tween.Extensions;
    using Messages.Request;
    using UnityEngine;
    using UnityEngine.UI;

    public class SignIn : UISwipeView
    {
        [SerializeField]
        private Content _content;

        [SerializeField]
        private CanvasGroup _header;

        [SerializeField]
        private InputField _account;

        [SerializeField]
        private InputField _password;

        protected override AlphaType AlphaTransition
        {
            get { return AlphaType.DirectBeforeShowDirectAfterHide; }
        }

        protected override void OnShow(float duration, EaseType easeType)
        {
            base.OnShow(duration, easeType);
            // The header is made invisible and non-interactive while this form is shown; nothing
            // in this class restores it.
            _header.alpha = 0;
            _header.blocksRaycasts = false;
        }

        protected override void OnSwipe(bool inBoundary, bool right)
        {
            // Only a right swipe inside the boundary closes the content.
            if (inBoundary)
            {
                if (right)
                    _content.Hide();
            }
        }

        public void SendSignIn()
        {
            // Both fields are passed exactly as typed, with no checks in this class.
            EventDispatcher.SendCommand(this, ApplicationCommand.UserSignIn, new Messages.Request.SignIn(_account.text, _password.text));
        }
    }
}

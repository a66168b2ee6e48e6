/*
 * Container view for the account screens that picks the first sub-panel from the view model's
 * signed-in state. Its attributed callbacks run when the view model reports CurrentUser, SignedUp
 * or PasswordReset changed, and they slide the sub-panels in and out.
 */
using Ixvalin.ComponentModel.Observable;
using static IxbeNix.Tween.EasingCurve;
using UnityEngine;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent( typeof( AccountViewModel ) )]
	public sealed class Account : UISwipeView<AccountViewModel>
	{
		[SerializeField]
		private Content _content;

		[SerializeField]
		private AccountInfo _accountInfo;

		[SerializeField]
		private SignIn _signIn;

		[SerializeField]
		private SignUp _signUp;

		[SerializeField]
		private ResetPassword _resetPassword;

		[SerializeField]
		private ResetPasswordComplete _resetPasswordComplete;

		[SerializeField]
		private SignUpComplete _signUpComplete;

		protected override void OnShow( float duration, EaseType easeType )
		{
			base.OnShow( duration, easeType );

			// When signed in, the view opens straight to the account details; otherwise it opens
			// to the sign-in form.
			if( Context.SignedIn )
				_accountInfo.Show();
			else
				_signIn.Show();
		}

		protected override void OnSwipe( bool inBoundary, bool right )
		{
			// Only a right swipe that stays inside the boundary hides the surrounding content.
			if( inBoundary && right )
				_content.Hide();
		}

		[PropertyChangedCallback( "CurrentUser" )]
		private void OnCurrentUserChanged()
		{
			// Runs on every CurrentUser change, so the two panels swap in opposite directions as
			// the sign-in state flips.
			if( Context.SignedIn )
			{
				_signIn.RightOut();
				_accountInfo.LeftIn();
			}
			else
			{
				_signIn.RightIn();
				_accountInfo.LeftOut();
			}
		}

		[PropertyChangedCallback( "SignedUp" )]
		private void OnSignUpChanged()
		{
			// Runs on any change notification without reading the new value, and moves from the
			// form to its completion panel.
			_signUp.LeftOut();
			_signUpComplete.RightIn();
		}

		[PropertyChangedCallback( "PasswordReset" )]
		private void OnResetPasswordChanged()
		{
			_resetPassword.LeftOut();
			_resetPasswordComplete.RightIn();
		}
	}
}

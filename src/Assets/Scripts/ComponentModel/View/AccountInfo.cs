/*
 * Panel showing the signed-in user's name and mail, refreshed from the view model whenever
 * CurrentUser changes, with sign-out sent as an application command.
 */
using System;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using IxbeNix.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.ComponentModel.View
{
	[RequireComponent( typeof( AccountInfoViewModel ) )]
	public sealed class AccountInfo : UIView<AccountInfoViewModel>
	{
		[SerializeField]
		private CanvasGroup _header;

		[SerializeField]
		private Text _userName, _email;

		protected override AlphaType AlphaTransition { get { return AlphaType.DirectBeforeShowDirectAfterHide; } }

		protected override void OnShow( float duration, IxbeNix.Tween.EasingCurve.EaseType easeType )
		{
			base.OnShow( duration, easeType );

			// On every show, the header is made visible and clickable in addition to the base
			// alpha transition.
			_header.alpha = 1f;
			_header.blocksRaycasts = true;
		}

		[PropertyChangedCallback( "CurrentUser" )]
		private void OnCurrentUserChanged()
		{
			// The fields are cleared when nobody is signed in, so stale details do not stay on
			// screen.
			if( Context.SignedIn )
			{
				_userName.text = Context.CurrentUser.Name;
				_email.text = Context.CurrentUser.Mail;
			}
			else
			{
				_userName.text = String.Empty;
				_email.text = String.Empty;
			}
		}

		public void SignOut()
		{
			// Sign-out is sent as a command with this view as sender; the view model is not
			// changed here.
			EventDispatcher.SendCommand<ApplicationCommand>( this, ApplicationCommand.UserSignOut );
		}
	}
}

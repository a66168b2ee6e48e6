/*
 * Turns application events and ShowToast commands into one localized toast message, exposed
 * through the Content property with change notification. For ApplicationErrorRaised, the
 * ErrorContext's Error field chooses the failure group. For most groups its Data holds an integer
 * status code, which is cast to that group's response or Vuforia enum to pick the message text.
 * Unmatched codes in a group are logged, fall back to a generic text, or, for video uploads,
 * throw. An image Overdraft state sends a ShowPopup command instead of changing Content, and any
 * error kind without its own case shows its raw enum name.
 */
using Ixvalin.ComponentModel.EventSystem;
using Vuforia;
using UnityEngine;

namespace Ixvalin.ComponentModel
{
	public sealed class ToastViewModel : ViewModel, ICommander<ApplicationCommand>
	{
		#region States

		/// <summary>
		/// Current toast text; null until the first message is set.
		/// </summary>
		string _content;

		#endregion

		#region Properties

		public string Content {
			get { return _content; }
			// No equality check, so setting the same text again still raises a change notification
			// and a repeated error reaches listeners again.
			private set {
				_content = value;
				OnPropertyChanged("Content");
			}
		}

		#endregion

		#region Construction

		public ToastViewModel()
		{
		}

		#endregion

		#region Application Events

		/// <summary>
		/// Events that no case matches fall through with Content left unchanged.
		/// </summary>
		[EventCallback(typeof(ApplicationEvent))]
		void OnApplicationEvent(EventArgs args)
		{
			switch (args.GetUnderlyingEvent<ApplicationEvent>()) {
			case ApplicationEvent.SaveScreenshotOrRecordingComplete:
				Content = Localization.Localizer.Default["Successfully saved to your device"];
				break;

			case ApplicationEvent.SignUpComplete:
				Content = Localization.Localizer.Default["Successfully signed up"];
				break;

			// SignInComplete leaves Content unchanged, so a successful sign-in raises no toast.
			case ApplicationEvent.SignInComplete:
				break;

			case ApplicationEvent.ApplicationErrorRaised:
				// For this event, args.Data must be an ErrorContext; any other type makes this
				// cast throw InvalidCastException.
				var context = (ErrorContext)args.Data;
				switch (context.Error) {
				case ApplicationError.CloudRecoInitializeFailed:
					// context.Data is unboxed as an int and read as Vuforia's init state, so it
					// must hold a boxed value that unboxes to int.
					var initState = (TargetFinder.InitState)(int)context.Data;
					switch (initState) {
					case TargetFinder.InitState.INIT_DEFAULT:
					case TargetFinder.InitState.INIT_RUNNING:
					case TargetFinder.InitState.INIT_SUCCESS:
						Debug.Log(initState);
						// The in-progress and success states are only logged; return leaves the
						// whole handler, which here has the same effect as break because nothing
						// follows the outer switch.
						return;

					case TargetFinder.InitState.INIT_ERROR_NO_NETWORK_CONNECTION:
						Content = Localization.Localizer.Default["No network connection"];
						break;

					case TargetFinder.InitState.INIT_ERROR_SERVICE_NOT_AVAILABLE:
						Content = Localization.Localizer.Default["Service not available"];
						break;

					default:
						// Init states with no case of their own are only logged as errors and
						// produce no toast.
						UnityEngine.Debug.LogError(initState);
						break;
					}
					break;

				case ApplicationError.CloudRecoUpdateFailed:
					// The same int-unboxing rule applies, with the code read as a Vuforia cloud
					// recognition update state.
					var updateState = (TargetFinder.UpdateState)(int)context.Data;
					switch (updateState) {
					case TargetFinder.UpdateState.UPDATE_NO_MATCH:
						Content = Localization.Localizer.Default["No match found"];
						break;

					case TargetFinder.UpdateState.UPDATE_NO_REQUEST:
						Content = Localization.Localizer.Default["No request"];
						break;

					case TargetFinder.UpdateState.UPDATE_ERROR_AUTHORIZATION_FAILED:
						Content = Localization.Localizer.Default["The cloud recognition service access keys are incorrect or have expired"];
						break;

					case TargetFinder.UpdateState.UPDATE_ERROR_PROJECT_SUSPENDED:
						Content = Localization.Localizer.Default["The cloud recognition service has been suspended"];
						break;

					case TargetFinder.UpdateState.UPDATE_ERROR_NO_NETWORK_CONNECTION:
						Content = Localization.Localizer.Default["Please check your internet connection and try again"];
						break;

					case TargetFinder.UpdateState.UPDATE_ERROR_SERVICE_NOT_AVAILABLE:
						Content = Localization.Localizer.Default["Service not available"];
						break;

					case TargetFinder.UpdateState.UPDATE_ERROR_BAD_FRAME_QUALITY:
						Content = Localization.Localizer.Default["Bad frame quality"];
						break;

					case TargetFinder.UpdateState.UPDATE_ERROR_UPDATE_SDK:
						Content = Localization.Localizer.Default["SDK outdated"];
						break;

					case TargetFinder.UpdateState.UPDATE_ERROR_TIMESTAMP_OUT_OF_RANGE:
						Content = Localization.Localizer.Default["Timestamp out of range"];
						break;

					case TargetFinder.UpdateState.UPDATE_ERROR_REQUEST_TIMEOUT:
						Content = Localization.Localizer.Default["Request timeout"];
						break;

					default:
						// Update states not listed above, including any success state, are logged
						// and no toast is shown.
						UnityEngine.Debug.LogError(updateState);
						break;
					}
					break;

				case ApplicationError.SignInFailed:
					// Sign-in failures carry the response's state code; several of these texts are
					// the same localization keys used for sign-up and password reset, so they
					// resolve to the same translations.
					var signInState = (Messages.Response.SignIn.States)(int)context.Data;
					switch (signInState) {
					case Messages.Response.SignIn.States.InvalidUserName:
						Content = Localization.Localizer.Default["Invalid username"];
						break;

					case Messages.Response.SignIn.States.InvalidPassword:
						Content = Localization.Localizer.Default["Invalid password"];
						break;

					case Messages.Response.SignIn.States.NoResponse:
						Content = Localization.Localizer.Default["Request failed"];
						break;

					case Messages.Response.SignIn.States.InvalidResponse:
						Content = Localization.Localizer.Default["Invalid response"];
						break;

					case Messages.Response.SignIn.States.Mismatch:
						Content = Localization.Localizer.Default["Username and password do not match"];
						break;

					case Messages.Response.SignIn.States.Unconfirmed:
						Content = Localization.Localizer.Default["This account is registerd but not confirmed yet"];
						break;

					case Messages.Response.SignIn.States.Locked:
						Content = Localization.Localizer.Default["This account has been locked"];
						break;


					default:
						// Unmapped sign-in states only log.
						Debug.LogError(signInState);
						break;
					}
					break;

				case ApplicationError.SignUpFailed:
					// Sign-up failure codes map to the same shared keys where their meaning
					// matches.
					var signUpState = (Messages.Response.SignUp.States)(int)context.Data;
					switch (signUpState) {
					case Messages.Response.SignUp.States.PasswordRepeatFailed:
						Content = Localization.Localizer.Default["Incorrect password repeat"];
						break;

					case Messages.Response.SignUp.States.NoResponse:
						Content = Localization.Localizer.Default["Request failed"];
						break;

					case Messages.Response.SignUp.States.InvalidResponse:
						Content = Localization.Localizer.Default["Invalid response"];
						break;

					case Messages.Response.SignUp.States.EmailSendingFailed:
						Content = Localization.Localizer.Default["Failed to send e-mail to the given address"];
						break;

					case Messages.Response.SignUp.States.InvalidUserName:
						Content = Localization.Localizer.Default["Invalid username"];
						break;

					case Messages.Response.SignUp.States.Unconfirmed:
						Content = Localization.Localizer.Default["This account is registerd but not confirmed yet"];
						break;

					case Messages.Response.SignUp.States.UserNameRegisterd:
						Content = Localization.Localizer.Default["User name has been regiesterd"];
						break;

					case Messages.Response.SignUp.States.InvalidPassword:
						Content = Localization.Localizer.Default["Invalid password"];
						break;

					case Messages.Response.SignUp.States.InvalidMailAddress:
						Content = Localization.Localizer.Default["Invalid e-mail address"];
						break;

					case Messages.Response.SignUp.States.EmailRegistered:
						Content = Localization.Localizer.Default["E-mail address has been registered"];
						break;

					default:
						Debug.LogError(signUpState);
						break;
					}
					break;

				case ApplicationError.UploadVideoFailed:
					var uploadState = (Messages.Response.UploadVideo.States)(int)context.Data;
					switch (uploadState) {
					
					case Messages.Response.UploadVideo.States.Failed:
						Content = Localization.Localizer.Default["Failed to upload video"];
						break;

					case Messages.Response.UploadVideo.States.InvalidRequest:
						Content = Localization.Localizer.Default["Invalid request"];
						break;

					case Messages.Response.UploadVideo.States.AccessDenied:
						Content = Localization.Localizer.Default["Uploading video access denied"];
						break;

					case Messages.Response.UploadVideo.States.Unauthorized:
						Content = Localization.Localizer.Default["You must log in first to upload video"];
						break;

					default:
						// Unlike the other groups, an unlisted upload state throws
						// ArgumentOutOfRangeException out of the event handler instead of logging.
						throw new System.ArgumentOutOfRangeException();
					}
					break;

				case ApplicationError.ResetPasswordFailed:
					// Reset codes for a bad address, no response or invalid response reuse the
					// shared keys.
					var resetState = (Messages.Response.ResetPassword.States)(int)context.Data;
					switch (resetState) {
					case Messages.Response.ResetPassword.States.InvalidMailAddress:
						Content = Localization.Localizer.Default["Invalid e-mail address"];

						break;

					case Messages.Response.ResetPassword.States.NoResponse:
						Content = Localization.Localizer.Default["Request failed"];
						break;

					case Messages.Response.ResetPassword.States.InvalidResponse:
						Content = Localization.Localizer.Default["Invalid response"];
						break;

					case Messages.Response.ResetPassword.States.Failed:
						Content = Localization.Localizer.Default["Sending validation e-mail failed"];
						break;

					case Messages.Response.ResetPassword.States.Unregistered:
						Content = Localization.Localizer.Default["E-mail address is not registered"];
						break;

					case Messages.Response.ResetPassword.States.AccessDenied:
						Content = Localization.Localizer.Default["Unauthorized operation"];
						break;

					default:
						Debug.LogError(resetState);
						break;
					}
					break;

				case ApplicationError.ShareFailed:
					// ShareFailed, RequestMatchesFailed and the bookmark and download errors
					// ignore context.Data and show a fixed text.
					Content = Localization.Localizer.Default["Failed to share content"];
					break;

				case ApplicationError.RequestMatchesFailed:
					Content = Localization.Localizer.Default["Failed to request a match"];
					break;

				case ApplicationError.RequestImageFailed:
					// An unlisted image state falls back to the generic match-failure text rather
					// than only logging.
					var reqImgState = (Messages.Response.GetRecoImage.States)(int)context.Data;
					switch (reqImgState) {
					case Messages.Response.GetRecoImage.States.NotFound:
						Content = Localization.Localizer.Default["Target image does not exist"];
						break;

					case Messages.Response.GetRecoImage.States.Pending:
						Content = Localization.Localizer.Default["Target image is pending preview"];
						break;

					case Messages.Response.GetRecoImage.States.Locked:
						Content = Localization.Localizer.Default["Target image has been locked by administrator"];
						break;

					case Messages.Response.GetRecoImage.States.Overdraft:
						// Overdraft raises a modal popup with a localized message and an OK button
						// label through ShowPopup; Content is not touched, so no toast appears for
						// it.
						EventDispatcher.SendCommand<ApplicationCommand>(this, ApplicationCommand.ShowPopup, new PopupContext(Localization.Localizer.Default["Target image's transaction balance has exceeded"],
							Localization.Localizer.Default["OK"]));
						break;

					default:
						Content = Localization.Localizer.Default["Failed to request a match"];
						break;
					}
					break;

				case ApplicationError.DownloadScenesFailed:
					Content = Localization.Localizer.Default["Failed to download resources"];
					break;

				case ApplicationError.AddBookmarkFailed:
					Content = Localization.Localizer.Default["Failed to add a bookmark"];
					break;

				case ApplicationError.RemoveBookmarkFailed:
					Content = Localization.Localizer.Default["Failed to remove a bookmark"];
					break;

				case ApplicationError.SyncBookmarksFailed:
					Content = Localization.Localizer.Default["Failed to sync bookmarks"];
					break;

				case ApplicationError.GetBookmarksFailed:
					Content = Localization.Localizer.Default["Failed to get bookmakrs from server"];
					break;

				default:
					// Any error kind without its own case shows its enum name as plain,
					// unlocalized text, for example ShareFailed would read "ShareFailed" if it had
					// no case above.
					Content = context.Error.ToString();
					break;

				}
				break;
			}
		}

		#endregion

		#region Application Command

		/// <summary>
		/// Content is set to the caller's text as given, with no localization lookup, so callers
		/// pass already localized text.
		/// </summary>
		[EventCallback(ApplicationCommand.ShowToast)]
		void OnToast(string content)
		{
			Content = content;
		}

		#endregion
	}
}

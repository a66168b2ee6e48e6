/*
 * Runs the sign-in, sign-up and password-reset commands as coroutines that all follow one path.
 * Each first checks the request's local validation state, then queues a Begin event and yields the
 * request until it finishes. It then checks transport success, response validity and the server's
 * state, and raises an ApplicationError with a response-side state at the first failure. Only a
 * fully successful run queues the matching Complete event, and sign-in also sets CurrentUser.
 * SignedUp and PasswordReset become true when those Complete events come back through the
 * dispatcher, and each change raises a property notification for bound views.
 */
using System;
using System.Collections;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Messages.Request;
using Response = Ixvalin.ComponentModel.Messages.Response;
using UnityEngine;

namespace Ixvalin.ComponentModel
{
    public sealed class AccountViewModel : ApplicationViewModel
    {
        /// <summary>
        /// Backing field for SignedUp; it is set only by OnSignUpComplete.
        /// </summary>
        private bool _signedUp;

        /// <summary>
        /// Backing field for PasswordReset; it is set only by OnResetPasswordComplete.
        /// </summary>
        private bool _passwordReset;

        /// <summary>
        /// The setter notifies listeners even when the value is unchanged.
        /// </summary>
        public bool SignedUp
        {
            get { return _signedUp; }
            set
            {
                _signedUp = value;
                // The string must match the property name for bound views to react.
                OnPropertyChanged("SignedUp");
            }
        }

        /// <summary>
        /// The setter raises a notification on every assignment, like SignedUp.
        /// </summary>
        public bool PasswordReset
        {
            get { return _passwordReset; }
            set
            {
                _passwordReset = value;
                OnPropertyChanged("PasswordReset");
            }
        }

        [EventCallback(ApplicationCommand.UserSignIn)]
        private IEnumerator OnSignIn(SignIn request)
        {
            // The using block disposes the request on every yield break and on normal completion.
            using(request)
            {
                // A request that fails local validation never reaches the server, and no Begin
                // event is queued for it.
                if(request.State != SignIn.States.Success)
                {
                    Debug.LogWarning(request.State);

                    // Only InvalidUserName and InvalidPassword map to an error; any other
                    // non-success state is logged as a warning and ends the coroutine with no
                    // error raised.
                    switch(request.State)
                    {
                        case SignIn.States.InvalidUserName:
                            RaiseError(ApplicationError.SignInFailed, Response.SignIn.States.InvalidUserName);
                            break;
                        case SignIn.States.InvalidPassword:
                            RaiseError(ApplicationError.SignInFailed, Response.SignIn.States.InvalidPassword);
                            break;
                    }

                    yield break;
                }

                EventDispatcher.QueueEvent(this, ApplicationEvent.SignInBegin);
                // Execution resumes here after the yielded request; the checks below read its
                // outcome.
                yield return request;

                // A transport failure is reported as NoResponse, whatever the cause.
                if(!request.Success)
                {
                    Debug.LogError(request.Error);
                    RaiseError(ApplicationError.SignInFailed, Response.SignIn.States.NoResponse);
                    yield break;
                }

                Response.SignIn response = request.Response;
                // A reply that arrived but did not parse into a valid response is reported as
                // InvalidResponse, and the raw body is logged.
                if(!response.IsValid)
                {
                    Debug.LogError(request.RawResponse);
                    RaiseError(ApplicationError.SignInFailed, Response.SignIn.States.InvalidResponse);
                    yield break;
                }

                if(response.State != Response.SignIn.States.Success)
                {
                    Debug.LogError(response.State);
                    Debug.LogError(request.RawResponse);

                    // The server's own failure state is passed through unchanged as the error
                    // detail.
                    RaiseError(ApplicationError.SignInFailed, response.State);
                    yield break;
                }

                // The user travels as the event's payload, and CurrentUser is assigned right after
                // the event is queued.
                EventDispatcher.QueueEvent(this, ApplicationEvent.SignInComplete, response.User);
                CurrentUser = response.User;
            }
        }

        [EventCallback(ApplicationCommand.UserSignUp)]
        private IEnumerator OnSignUp(SignUp request)
        {
            using(request)
            {
                // Local validation is checked first here too, before anything is sent.
                if(request.State != SignUp.States.Success)
                {
                    Debug.LogWarning(request.State);

                    // Unlike sign-in, every local failure state is mapped here. An unmapped one
                    // throws ArgumentOutOfRangeException inside the coroutine instead of ending
                    // quietly.
                    switch(request.State)
                    {
                        case SignUp.States.InvalidUserName:
                            RaiseError(ApplicationError.SignUpFailed,
                                Response.SignUp.States.InvalidUserName);
                            break;
                        // The request's InvalidEmail is reported as the response-side
                        // InvalidMailAddress.
                        case SignUp.States.InvalidEmail:
                            RaiseError(ApplicationError.SignUpFailed,
                                Response.SignUp.States.InvalidMailAddress);
                            break;
                        case SignUp.States.InvalidPassword:
                            RaiseError(ApplicationError.SignUpFailed,
                                Response.SignUp.States.InvalidPassword);
                            break;
                        case SignUp.States.PasswordRepeatFailed:
                            RaiseError(ApplicationError.SignUpFailed,
                                Response.SignUp.States.PasswordRepeatFailed);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    yield break;
                }

                // Begin is queued only after local validation has passed.
                EventDispatcher.QueueEvent(this, ApplicationEvent.SignUpBegin);
                yield return request;

                if(!request.Success)
                {
                    Debug.LogError(request.Error);

                    RaiseError(ApplicationError.SignUpFailed,
                        Response.SignUp.States.NoResponse);
                    yield break;
                }

                Response.SignUp response = request.Response;
                if(!response.IsValid)
                {
                    Debug.LogError(request.RawResponse);
                    RaiseError(ApplicationError.SignUpFailed,
                        Response.SignUp.States.InvalidResponse);
                    yield break;
                }

                if(response.State != Response.SignUp.States.Success)
                {
                    Debug.LogError(response.State);
                    Debug.LogError(request.RawResponse);
                    RaiseError(ApplicationError.SignUpFailed, response.State);
                    yield break;
                }

                // Sign-up does not set CurrentUser; the queued SignUpComplete reaches
                // OnSignUpComplete, which sets SignedUp.
                EventDispatcher.QueueEvent(this, ApplicationEvent.SignUpComplete);
            }
        }

        [EventCallback(ApplicationCommand.ResetPassword)]
        private IEnumerator OnResetPassword(ResetPassword request)
        {
            using(request)
            {
                if(request.State != ResetPassword.States.Success)
                {
                    Debug.LogWarning(request.State);
                    // Only InvalidEmail is mapped to an error; any other local failure is logged
                    // as a warning and ends silently.
                    switch(request.State)
                    {
                        case ResetPassword.States.InvalidEmail:
                            RaiseError(ApplicationError.ResetPasswordFailed,
                                Response.ResetPassword.States.InvalidMailAddress);
                            break;
                    }

                    yield break;
                }

                EventDispatcher.QueueEvent(this, ApplicationEvent.ResetPasswordBegin);
                yield return request;

                if(!request.Success)
                {
                    Debug.LogError(request.Error);

                    // The reset path also logs the posted data, which the other two flows do not.
                    Debug.LogError(request.RawPostData);
                    RaiseError(ApplicationError.ResetPasswordFailed,
                        Response.ResetPassword.States.NoResponse);
                    yield break;
                }

                Response.ResetPassword response = request.Response;
                if(!response.IsValid)
                {
                    Debug.LogError(request.RawPostData);
                    Debug.LogError(request.RawResponse);
                    RaiseError(ApplicationError.ResetPasswordFailed,
                        Response.ResetPassword.States.InvalidResponse);
                    yield break;
                }

                // The server's failure state is forwarded unchanged as the error detail.
                if(response.State != Response.ResetPassword.States.Success)
                {
                    Debug.LogError(response.State);
                    Debug.LogError(request.RawResponse);
                    Debug.LogError(request.RawPostData);
                    RaiseError(ApplicationError.ResetPasswordFailed, response.State);
                    yield break;
                }

                // The queued event reaches OnResetPasswordComplete, which sets PasswordReset.
                EventDispatcher.QueueEvent(this, ApplicationEvent.ResetPasswordComplete);
            }
        }

        /// <summary>
        /// Runs when this class's own SignUpComplete event is dispatched back to it.
        /// </summary>
        [EventCallback(ApplicationEvent.SignUpComplete)]
        private void OnSignUpComplete()
        {
            // Nothing in this class sets SignedUp back to false.
            SignedUp = true;
        }

        [EventCallback(ApplicationEvent.ResetPasswordComplete)]
        private void OnResetPasswordComplete()
        {
            // Nothing in this class sets PasswordReset back to false.
            PasswordReset = true;
        }
    }
}

/*
 * Builds a password-reset request. State becomes InvalidEmail when AccountCheck rejects the
 * address; otherwise it keeps its default, Success.
 */
namespace Ixvalin.ComponentModel.Messages.Request
{
    public sealed class ResetPassword : Message<Response.ResetPassword>
    {
        public enum States
        {
            Success,
            InvalidEmail
        }

        public ResetPassword(string email)
            : base("account/resetpassword", "email", email)
        {
            if (!AccountCheck.IsMailAddress(email)) State = States.InvalidEmail;
        }

        public States State { get; private set; }
    }
}

/*
 * Builds a sign-up request. The user name, email, non-empty password and matching confirmation are
 * checked in that order, and State names the first failure or stays Success. The confirmation is
 * compared locally and is not sent.
 */
namespace Ixvalin.ComponentModel.Messages.Request
{
    public sealed class SignUp : Message<Response.SignUp>
    {
        public enum States
        {
            Success,
            InvalidUserName,
            InvalidEmail,
            InvalidPassword,
            PasswordRepeatFailed
        }

        public SignUp(string userName, string email, string password, string confirmPassword)
            : base("account/signup", "username", userName, "email", email, "password", password)
        {
            if (!AccountCheck.IsUserName(userName)) State = States.InvalidUserName;
            else if (!AccountCheck.IsMailAddress(email)) State = States.InvalidEmail;
            else if (string.IsNullOrEmpty(password)) State = States.InvalidPassword;
            else if (password != confirmPassword) State = States.PasswordRepeatFailed;
        }

        public States State { get; private set; }
    }
}

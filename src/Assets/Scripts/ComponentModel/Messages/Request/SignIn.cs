/*
 * Builds a sign-in request and defines the regex checks that the account requests share. The
 * constructor sets State to the first check that fails; when both pass it keeps its default,
 * Success.
 */
using System.Text.RegularExpressions;

namespace Ixvalin.ComponentModel.Messages.Request
{
    public sealed class SignIn : Message<Response.SignIn>
    {
        public enum States
        {
            Success,
            /// <summary>
            /// Normal has the same value as Success, so both name the default state.
            /// </summary>
            Normal = Success,
            InvalidUserName,
            InvalidPassword
        }

        public SignIn(string userName, string password)
            : base("account/signin", "username", userName, "password", password)
        {
            if (!AccountCheck.IsUserName(userName)) State = States.InvalidUserName;
            else if (string.IsNullOrEmpty(password)) State = States.InvalidPassword;
        }

        public States State { get; private set; }
    }

    // The input checks that the account requests share.
    internal static class AccountCheck
    {
        internal static bool IsUserName(string name)
        {
            // One or more word characters, dots or hyphens: "a.b-1" passes and "a b" fails.
            return name != null && Regex.IsMatch(name, @"^[\w.-]+$");
        }

        internal static bool IsMailAddress(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}

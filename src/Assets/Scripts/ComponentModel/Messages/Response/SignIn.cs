/*
 * The server's sign-in answer: a State that must be one of these members, and a User.
 */
namespace Ixvalin.ComponentModel.Messages.Response
{
    public sealed class SignIn : Reply<SignIn.States>
    {
        public enum States
        {
            Success,
            InvalidUserName,
            InvalidPassword,
            NoResponse,
            InvalidResponse,
            Mismatch,
            Unconfirmed,
            Locked
        }

        public User User { get; set; }
    }
}

/*
 * The server's sign-up answer, which carries only a State; Reply.Parse marks it invalid when that
 * value is not one of these members.
 */
namespace Ixvalin.ComponentModel.Messages.Response
{
    public sealed class SignUp : Reply<SignUp.States>
    {
        public enum States
        {
            Success,
            InvalidUserName,
            InvalidMailAddress,
            InvalidPassword,
            PasswordRepeatFailed,
            NoResponse,
            InvalidResponse,
            EmailSendingFailed,
            Unconfirmed,
            UserNameRegisterd,
            EmailRegistered
        }
    }
}

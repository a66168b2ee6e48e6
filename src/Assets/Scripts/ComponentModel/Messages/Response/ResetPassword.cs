/*
 * The server's password-reset answer, which carries only a State that Reply.Parse checks against
 * this enum.
 */
namespace Ixvalin.ComponentModel.Messages.Response
{
    public sealed class ResetPassword : Reply<ResetPassword.States>
    {
        public enum States
        {
            Success,
            InvalidMailAddress,
            NoResponse,
            InvalidResponse,
            Failed,
            Unregistered,
            AccessDenied
        }
    }
}

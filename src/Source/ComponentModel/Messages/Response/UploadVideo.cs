namespace Ixvalin.ComponentModel.Messages.Response
{
    // Reply states of a video upload, as the Toast names them.
    public sealed class UploadVideo
    {
        public enum States
        {
            Failed,
            InvalidRequest,
            AccessDenied,
            Unauthorized
        }
    }
}

namespace Ixvalin.ComponentModel.Messages.Response
{
    // Reply to a video upload: the address of the shared file, or the state the Toast names.
    public sealed class UploadVideo : Reply<UploadVideo.States>
    {
        /// <summary>
        /// Failed is 0, the default value, so an unset state reads as a failure, not Success.
        /// </summary>
        public enum States
        {
            Failed,
            InvalidRequest,
            AccessDenied,
            Unauthorized,
            Success
        }

        public string Url { get; set; }
    }
}

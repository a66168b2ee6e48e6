using System;

namespace Ixvalin.ComponentModel.Messages.Request
{
    // A screenshot or recording uploaded for sharing: the user, the file's name and its bytes (base64).
    public sealed class UploadVideo : Message<Response.UploadVideo>
    {
        /// <summary>
        /// Base64 grows the payload by a third: 3 MB of bytes become 4 MB of text.
        /// </summary>
        public UploadVideo(int userId, string fileName, byte[] data)
            : base("capture/upload", "user", userId.ToString(), "name", fileName, "data", Convert.ToBase64String(data))
        {
        }
    }
}

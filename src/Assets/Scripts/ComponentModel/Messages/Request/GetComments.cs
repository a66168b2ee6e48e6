namespace Ixvalin.ComponentModel.Messages.Request
{
    // The comments on a recognised image.
    public sealed class GetComments : Message<Response.GetComments>
    {
        /// <summary>
        /// The image id is sent as a decimal string in the body.
        /// </summary>
        public GetComments(int imageId)
            : base("comments/get", "imageid", imageId.ToString())
        {
        }
    }
}

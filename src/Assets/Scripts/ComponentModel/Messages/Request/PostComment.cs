namespace Ixvalin.ComponentModel.Messages.Request
{
    // A comment of the signed-in user on a recognised image.
    public sealed class PostComment : Message<Response.PostComment>
    {
        /// <summary>
        /// Message escapes the content for the form; a null content is sent empty.
        /// </summary>
        public PostComment(int imageId, int userId, string content)
            : base("comments/post", "imageid", imageId.ToString(), "userid", userId.ToString(), "content", content)
        {
        }
    }
}

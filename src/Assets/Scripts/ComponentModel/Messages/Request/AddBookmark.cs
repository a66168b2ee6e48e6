namespace Ixvalin.ComponentModel.Messages.Request
{
    // Bookmarks a recognised image for the signed-in user.
    public sealed class AddBookmark : Message<Response.AddBookmark>
    {
        /// <summary>
        /// Both ids are sent as decimal strings; the order matches the form fields.
        /// </summary>
        public AddBookmark(int userId, int imageId)
            : base("bookmarks/add", "userid", userId.ToString(), "imageid", imageId.ToString())
        {
        }
    }
}

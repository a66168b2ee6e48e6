namespace Ixvalin.ComponentModel.Messages.Request
{
    // Removes the signed-in user's bookmark of a recognised image.
    public sealed class RemoveBookmark : Message<Response.RemoveBookmark>
    {
        /// <summary>
        /// Both ids are sent as decimal strings, user first, then image.
        /// </summary>
        public RemoveBookmark(int userId, int imageId)
            : base("bookmarks/remove", "userid", userId.ToString(), "imageid", imageId.ToString())
        {
        }
    }
}

namespace Ixvalin.ComponentModel.Messages.Request
{
    // Sends the local bookmarks (JSON [{"ID":..,"Size":..}]); the server answers the merged list.
    public sealed class SyncBookmarks : Message<Response.SyncBookmarks>
    {
        /// <summary>
        /// The bookmarks JSON is sent unchanged under the "bookmarks" field.
        /// </summary>
        public SyncBookmarks(int userId, string postdata)
            : base("bookmarks/sync", "userid", userId.ToString(), "bookmarks", postdata)
        {
        }
    }
}

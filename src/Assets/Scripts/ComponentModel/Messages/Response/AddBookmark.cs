namespace Ixvalin.ComponentModel.Messages.Response
{
    // The bookmark the server keeps for the image (AddBookmarkComplete).
    public sealed class AddBookmark : Reply<RemoveBookmark.States>
    {
        /// <summary>
        /// The state enum is RemoveBookmark's, so changing it changes this reply too.
        /// </summary>
        public Bookmark Bookmark { get; set; }
    }
}

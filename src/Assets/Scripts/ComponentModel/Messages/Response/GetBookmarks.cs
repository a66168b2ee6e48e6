namespace Ixvalin.ComponentModel.Messages.Response
{
    // The user's bookmarks; SyncBookmarks answers the same.
    public class GetBookmarks : Reply<GetBookmarks.States>
    {
        /// <summary>
        /// SyncBookmarks inherits these states, so a change here changes both replies.
        /// </summary>
        public enum States
        {
            Success,
            NoResponse,
            InvalidResponse,
            UnknownUser
        }

        public Bookmark[] Bookmarks { get; set; }
    }
}

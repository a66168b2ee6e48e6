namespace Ixvalin.ComponentModel.Messages.Response
{
    // The merged list (States and Bookmarks as GetBookmarks).
    public sealed class SyncBookmarks : GetBookmarks
    {
    }
}

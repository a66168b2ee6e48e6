namespace Ixvalin.ComponentModel.Messages.Request
{
    // The signed-in user's bookmarks on the server.
    public sealed class GetBookmarks : Message<Response.GetBookmarks>
    {
        /// <summary>
        /// The id is sent as a decimal string in the form body.
        /// </summary>
        public GetBookmarks(int userId)
            : base("bookmarks/get", "userid", userId.ToString())
        {
        }
    }
}

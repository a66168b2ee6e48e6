namespace Ixvalin.ComponentModel.Messages.Response
{
    // The removed bookmark's image ID (RemoveBookmarkComplete); AddBookmark answers with the same states.
    public sealed class RemoveBookmark : Reply<RemoveBookmark.States>
    {
        /// <summary>
        /// Success is 0, the default value, so a reply with no state set reads as Success.
        /// </summary>
        public enum States
        {
            Success,
            UnknownUser,
            UnknownImage
        }

        public int ID { get; set; }
    }
}

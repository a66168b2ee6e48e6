namespace Ixvalin.ComponentModel.Messages.Response
{
    // The comment as the server stored it (States as GetComments).
    public sealed class PostComment : Reply<GetComments.States>
    {
        /// <summary>
        /// Its states come from GetComments, so reordering that enum changes this reply.
        /// </summary>
        public CommentItem Comment { get; set; }
    }
}

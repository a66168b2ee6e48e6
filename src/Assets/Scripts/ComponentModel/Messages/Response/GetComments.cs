namespace Ixvalin.ComponentModel.Messages.Response
{
    // An image's comments, oldest first; the states are those of PostComment too.
    public sealed class GetComments : Reply<GetComments.States>
    {
        /// <summary>
        /// PostComment uses this enum too; adding or reordering a member changes both replies.
        /// </summary>
        public enum States
        {
            Success,
            NoResponse,
            InvalidResponse,
            UnknownImage,
            UnknownUser,
            EmptyContent
        }

        public CommentItem[] Comments { get; set; }
    }
}

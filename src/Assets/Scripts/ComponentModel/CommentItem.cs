using System;

namespace Ixvalin.ComponentModel
{
    // A comment on a recognised image (CommentsViewModel keeps them, the Comment view shows one). Not named Comment:
    // the view Ixvalin.ComponentModel.View.Comment has that name.
    public class CommentItem
    {
        public string Content { get; set; }

        public DateTime Date { get; set; }
    }
}

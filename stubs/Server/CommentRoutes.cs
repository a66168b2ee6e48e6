// Stand-in for the app's backend: the comment routes (an image's comments, posting one), on the image table of
// BookmarkRoutes.cs; their formats are listed at the top of BackendServer.cs. State lives in memory only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        // Per image ID, its comments oldest first; the poster starts with two.
        private readonly Dictionary<int, List<(string Content, DateTime Date)>> _comments = new Dictionary<int, List<(string, DateTime)>>
        {
            { 1, new List<(string, DateTime)> { ("Great poster!", new DateTime(2026, 12, 1, 9, 30, 0, DateTimeKind.Utc)), ("Where can I get one?", new DateTime(2026, 12, 2, 18, 5, 0, DateTimeKind.Utc)) } }
        };

        private void AddCommentRoutes()
        {
            _routes.Add("POST /comments/get", r => Form(r, form => ForImage(form, image =>
                new { State = "Success", Comments = Comments(image).Select(c => new { c.Content, c.Date }) })));
            _routes.Add("POST /comments/post", r => Form(r, form => ForImage(form, image =>
            {
                if (_accounts.All(a => a.ID.ToString() != form["userid"])) return new { State = "UnknownUser" };
                if (string.IsNullOrEmpty(form["content"])) return new { State = "EmptyContent" };
                var comment = (Content: form["content"], Date: DateTime.UtcNow);
                Comments(image).Add(comment);
                return new { State = "Success", Comment = new { comment.Content, comment.Date } };
            })));
        }

        private List<(string Content, DateTime Date)> Comments(Image image)
        {
            if (!_comments.ContainsKey(image.ID)) _comments[image.ID] = new List<(string, DateTime)>();
            return _comments[image.ID];
        }
    }
}

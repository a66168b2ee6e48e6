// Stand-in for the app's backend: the bookmark routes (a user's bookmarks: get, sync, add, remove) and the table of
// images the server knows; their formats are listed at the top of BackendServer.cs. State lives in memory only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        // An image the server knows (a cloud target's record). Thumb is a path under DataFolder. State is what the
        // cloud routes answer for it (Success when null); Albums the path of its album list (CloudRoutes.cs).
        private sealed class Image
        {
            internal int ID;
            internal string VuforiaID;
            internal string Name;
            internal float Size;
            internal string Thumb;
            internal string State;
            internal string Albums;
        }

        private readonly List<Image> _images = new List<Image>
        {
            new Image { ID = 1, VuforiaID = "poster", Name = "Poster", Size = 0.3f, Thumb = "images/poster.png", Albums = "cloud/poster.json" },
            new Image { ID = 2, VuforiaID = "postcard", Name = "Postcard", Size = 0.15f, Thumb = "images/postcard.png" },
            new Image { ID = 3, VuforiaID = "cover", Name = "Cover", Size = 0.2f, Thumb = "images/cover.png" },
            new Image { ID = 4, VuforiaID = "flyer", Name = "Flyer", Size = 0.1f, Thumb = "images/cover.png", State = "Overdraft" }
        };

        // Per account ID, the bookmarked images in the order they were added; demo starts with the poster.
        private readonly Dictionary<int, List<(Image Image, DateTime Added)>> _bookmarks = new Dictionary<int, List<(Image, DateTime)>>();

        private void AddBookmarkRoutes()
        {
            _bookmarks[1] = new List<(Image, DateTime)> { (_images[0], new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc)) };
            _routes.Add("POST /bookmarks/get", r => Form(r, form => Bookmarks(form, marks =>
                new { State = "Success", Bookmarks = marks.Select(Record) })));
            _routes.Add("POST /bookmarks/sync", r => Form(r, form => Bookmarks(form, marks =>
            {
                foreach (JsonElement sent in JsonDocument.Parse(form["bookmarks"]).RootElement.EnumerateArray())
                {
                    Image image = _images.FirstOrDefault(i => i.ID == sent.GetProperty("ID").GetInt32());
                    if (image != null && marks.All(m => m.Image != image)) marks.Add((image, DateTime.UtcNow));
                }
                return new { State = "Success", Bookmarks = marks.Select(Record) };
            })));
            _routes.Add("POST /bookmarks/add", r => Form(r, form => Bookmarks(form, marks => ForImage(form, image =>
            {
                if (marks.All(m => m.Image != image)) marks.Add((image, DateTime.UtcNow));
                return new { State = "Success", Bookmark = Record(marks.First(m => m.Image == image)) };
            }))));
            _routes.Add("POST /bookmarks/remove", r => Form(r, form => Bookmarks(form, marks => ForImage(form, image =>
            {
                marks.RemoveAll(m => m.Image == image);
                return new { State = "Success", image.ID };
            }))));
        }

        // The handler on the bookmarks of the form's userid, or UnknownUser.
        private object Bookmarks(NameValueCollection form, Func<List<(Image Image, DateTime Added)>, object> handler)
        {
            Account account = _accounts.FirstOrDefault(a => a.ID.ToString() == form["userid"]);
            if (account == null) return new { State = "UnknownUser" };
            if (!_bookmarks.ContainsKey(account.ID)) _bookmarks[account.ID] = new List<(Image, DateTime)>();
            return handler(_bookmarks[account.ID]);
        }

        // The handler on the form's imageid, or UnknownImage.
        private object ForImage(NameValueCollection form, Func<Image, object> handler)
        {
            Image image = _images.FirstOrDefault(i => i.ID.ToString() == form["imageid"]);
            return image == null ? new { State = "UnknownImage" } : handler(image);
        }

        private object Record((Image Image, DateTime Added) mark)
        {
            Image image = mark.Image;
            return new { image.ID, image.VuforiaID, image.Name, image.Size, Source = BaseUrl + image.Thumb, DateTime = mark.Added };
        }
    }
}

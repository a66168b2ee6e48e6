// Stand-in for the app's backend: the upload of a screenshot or recording for sharing; its format is listed at
// the top of BackendServer.cs. Uploads are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        public sealed class Upload
        {
            public int User;
            public string Name;
            public byte[] Data;
        }

        // What the app uploaded, in order.
        public List<Upload> Uploads { get; } = new List<Upload>();

        private void AddCaptureRoutes()
        {
            _routes.Add("POST /capture/upload", r => Form(r, form =>
            {
                int.TryParse(form["user"], out int user);
                if (!_accounts.Any(a => a.ID == user)) return new { State = "Unauthorized" };
                byte[] data;
                try
                {
                    data = Convert.FromBase64String(form["data"] ?? "");
                }
                catch (FormatException)
                {
                    data = new byte[0];
                }
                if (data.Length == 0 || string.IsNullOrEmpty(form["name"])) return new { State = "InvalidRequest" };
                Uploads.Add(new Upload { User = user, Name = form["name"], Data = data });
                return new { State = "Success", Url = BaseUrl + "shared/" + Uploads.Count + "/" + Uri.EscapeDataString(form["name"]) };
            }));
        }
    }
}

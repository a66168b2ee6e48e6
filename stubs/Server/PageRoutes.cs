// Stand-in for the app's backend: web pages for the in-app browser; listed at the top of BackendServer.cs.
using System.Text;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        private void AddPageRoutes()
        {
            _routes.Add("GET /discovery.html", r => Page("Discovery", "news.html"));
            _routes.Add("GET /news.html", r => Page("News", "discovery.html"));
        }

        private static Reply Page(string title, string link)
        {
            return new Reply
            {
                ContentType = "text/html; charset=utf-8",
                Body = Encoding.UTF8.GetBytes("<html><head><title>" + title + "</title></head><body><h1>" + title
                    + "</h1><a href=\"" + link + "\">" + link + "</a></body></html>")
            };
        }
    }
}

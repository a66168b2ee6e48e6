// Stand-in for the app's backend (not the real server): a small HTTP server on 127.0.0.1 that keeps its state
// in memory. The request and response formats of every route are documented here, above the route that
// serves them; later issues add their routes (and the formats of the Messages classes) to the table below.
//
// Routes:
//   HEAD / , GET /   200, text/plain "ok": the app's reachability check (RootViewModel, `server.host`).
//   Account (AccountRoutes.cs; Messages.Request.SignIn/SignUp/ResetPassword): POST of a form
//   (application/x-www-form-urlencoded), answered 200 with JSON {"State":"<name of Messages.Response.X.States>"}.
//   Accounts are kept in memory; the first is demo / demo1234 / demo@example.com (vuforia.remote.username/password).
//   POST /account/signin         username, password -> {"State":"Success","User":{"ID":1,"Name":"demo","Mail":"demo@example.com"}};
//                                InvalidUserName (no such user), Mismatch (wrong password)
//   POST /account/signup         username, email, password -> Success (the account is created, confirmed at once);
//                                UserNameRegisterd, EmailRegistered
//   POST /account/resetpassword  email -> Success; Unregistered (no account has that e-mail)
//   Bookmarks (BookmarkRoutes.cs; Messages.Request.GetBookmarks/SyncBookmarks, and the Cloud mode's AddBookmark/RemoveBookmark):
//   POST of a form as above; every route takes userid (an account's ID) and answers {"State":"UnknownUser"} for
//   no such account. A bookmark is {"ID":<image ID>,"VuforiaID":"..","Name":"..","Size":0.3,"Source":"<server>/images/..
//   .png" (the thumbnail, a data file),"DateTime":"2026-12-01T00:00:00Z"}. The server knows the images of its
//   table (BookmarkRoutes.cs: 1 poster, 2 postcard, 3 cover, 4 flyer); demo starts with the poster bookmarked.
//   POST /bookmarks/get     userid -> {"State":"Success","Bookmarks":[bookmark,..]} (in the order they were added)
//   POST /bookmarks/sync    userid, bookmarks=[{"ID":1,"Size":0.3},..] (JSON) -> the user's list after adding the
//                           sent IDs it lacked (IDs of unknown images are dropped): {"State":"Success","Bookmarks":[..]}
//   POST /bookmarks/add     userid, imageid -> {"State":"Success","Bookmark":bookmark} (the existing one if already
//                           there); UnknownImage
//   POST /bookmarks/remove  userid, imageid -> {"State":"Success","ID":<imageid>}; UnknownImage
//   Pages (PageRoutes.cs): GET /discovery.html, GET /news.html -> 200 text/html, two pages that link each other,
//   for the in-app web browser (`interface.homeview.discovery.url`).
//   Cloud (CloudRoutes.cs; Messages.Request.GetRecoImage/GetMatches): POST forms as above, on the image table of
//   BookmarkRoutes.cs (4 flyer answers Overdraft). An image's albums are the JSON file its record names (1 poster:
//   cloud/poster.json): [{"Name","Icon":"<data path>","User":{"ID","Name"},"Scene":"<path of a scene JSON file>"}].
//   POST /cloud/image     target (cloud target id = VuforiaID) -> {"State":"Success","Image":{"ID","Name","Picture":"<server>/images/..png"}};
//                         NotFound (no such image), or the image's state (Pending, Locked, Overdraft)
//   POST /cloud/matches   imageid -> {"State":"Success","Albums":[{"Name","Icon","User","Image":{"ID","Name"},"Scene":<the scene
//                         file's JSON: a TwoD scene, or {"category":"Unity","assetbundle":..}>}]}; UnknownImage. In the
//                         albums a string that names a data file is that file's URL on this server.
//   Capture (CaptureRoutes.cs; Messages.Request.UploadVideo): a form as above, answered with {"State":"<UploadVideo.States>"}.
//   POST /capture/upload         user (account ID), name, data (the file, base64) -> {"State":"Success","Url":"<BaseUrl>shared/<n>/<name>"}
//                                (kept in Uploads); Unauthorized (no such account), InvalidRequest (no name or no data)
//   Comments (CommentRoutes.cs; Messages.Request.GetComments/PostComment): POST forms as above, on the image table of
//   BookmarkRoutes.cs; kept per image in memory (1 poster starts with two). A comment is {"Content":"..","Date":"2026-12-01T09:30:00Z"}.
//   POST /comments/get    imageid -> {"State":"Success","Comments":[comment,..]} (oldest first); UnknownImage
//   POST /comments/post   imageid, userid (an account's ID), content -> {"State":"Success","Comment":comment} (added last);
//                         UnknownImage, UnknownUser, EmptyContent
//   Data (DataRoutes.cs): GET /<path> that no route above takes -> 200 with the file at <path> under DataFolder
//   (stubs/Server/data, copied beside the server; tests set their own folder), else 404.
//   data/scenes: scene JSON (twod, unity, threejs; the Graphical scene format, absolute URLs on port 8765), the
//   files they name and content.bundle (asset bundle stand-in format: {"scenes":{path: scene description}}).
//   data/scenes/components.json -> components.bundle: the scene components' demo (timeline, fade, audio, animation, menu, particles).
//   Remote albums (RemoteRoutes.cs; Remote mode, `vuforia.remote.host`):
//   GET /remote/map.json   the RemoteMap JSON of <data>/remote/map.json with "Host" set to this server's /remote/:
//                          {"Host":"http://127.0.0.1:N/remote/","Database":[{"File":"albums/demo.unitypackage",
//                          "Cover":"covers/demo.png","Title":"..","Build":2,"Collection":{"<targetId>":"<image name>"}}],
//                          "Assets":[{"File":"bundles/a.bundle","Targets":["<targetId>"]}]}; 404 without that file
//   GET /remote/albums/<name>.unitypackage   the folder <data>/remote/albums/<name>/ packed on request: a gzip tar in
//                          Unity-package layout (<guid>/pathname = "Assets/StreamingAssets/QCAR/<file>", <guid>/asset =
//                          its bytes) of the Vuforia dataset <name>.xml, the <target>_scaled.png covers and <name>.dat,
//                          a zip holding the folder's config.info (<QCARInfo><TargetSet><ImageTarget name targetId/>);
//                          404 for an album with no folder. Covers are data files.
//   GET /remote/bundles/<file>   the data file (AssetBundle stand-in format) with "http://127.0.0.1:8765/" (the media
//                          URLs of its scenes' fields) replaced by this server's address; 404 without it.
//   A route whose path ends in "/*" takes every path in that folder.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer : IDisposable
    {
        public const int DefaultPort = 8765;

        private sealed class Reply
        {
            internal int Status = 200;
            internal string ContentType = "text/plain; charset=utf-8";
            internal byte[] Body = new byte[0];
        }

        // "METHOD /path" -> handler; HEAD is answered by the GET handler without the body.
        private readonly Dictionary<string, Func<HttpListenerRequest, Reply>> _routes;
        private HttpListener _listener;
        private Thread _thread;

        public BackendServer()
        {
            _routes = new Dictionary<string, Func<HttpListenerRequest, Reply>>
            {
                { "GET /", r => Text("ok") }
            };
            AddAccountRoutes();
            AddPageRoutes();
            AddBookmarkRoutes();
            AddCloudRoutes();
            AddCaptureRoutes();
            AddRemoteRoutes();
            AddCommentRoutes();
        }

        public int Port { get; private set; }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        // Port 0 picks a free loopback port.
        public void Start(int port = DefaultPort)
        {
            Port = port != 0 ? port : FreePort();
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "BackendServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Close();
            _listener = null;
            _thread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static Reply Text(string text)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(text) };
        }

        private void Serve()
        {
            HttpListener listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string method = request.HttpMethod == "HEAD" ? "GET" : request.HttpMethod;
            Reply reply;
            try
            {
                string path = request.Url.AbsolutePath;
                reply = _routes.TryGetValue(method + " " + path, out var handler) || _routes.TryGetValue(method + " " + path.Remove(path.LastIndexOf('/') + 1) + "*", out handler)
                    ? handler(request)
                    : (method == "GET" ? DataFile(request.Url.AbsolutePath) : null)
                        ?? new Reply { Status = 404, Body = Encoding.UTF8.GetBytes("not found") };
            }
            catch (Exception e)
            {
                reply = new Reply { Status = 500, Body = Encoding.UTF8.GetBytes(e.Message) };
            }
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + reply.Status);
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                if (request.HttpMethod != "HEAD")
                {
                    response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                }
                response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }
    }
}

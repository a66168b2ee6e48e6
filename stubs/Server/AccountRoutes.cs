// Stand-in for the app's backend: the account routes (sign-in, sign-up, reset password); their formats are
// listed at the top of BackendServer.cs. Accounts live in memory only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace Ixvalin.Server
{
    public sealed partial class BackendServer
    {
        private sealed class Account
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public string Mail { get; set; }
            internal string Password;
        }

        // The first account is the one that vuforia.remote.username/password in default.config name.
        private readonly List<Account> _accounts = new List<Account>
        {
            new Account { ID = 1, Name = "demo", Mail = "demo@example.com", Password = "demo1234" }
        };

        private void AddAccountRoutes()
        {
            _routes.Add("POST /account/signin", r => Form(r, form =>
            {
                Account account = _accounts.FirstOrDefault(a => a.Name == form["username"]);
                if (account == null) return new { State = "InvalidUserName" };
                if (account.Password != form["password"]) return new { State = "Mismatch" };
                return new { State = "Success", User = account };
            }));
            _routes.Add("POST /account/signup", r => Form(r, form =>
            {
                if (_accounts.Any(a => a.Name == form["username"])) return new { State = "UserNameRegisterd" };
                if (_accounts.Any(a => a.Mail == form["email"])) return new { State = "EmailRegistered" };
                _accounts.Add(new Account { ID = _accounts.Count + 1, Name = form["username"], Mail = form["email"], Password = form["password"] });
                return new { State = "Success" };
            }));
            _routes.Add("POST /account/resetpassword", r => Form(r, form =>
                new { State = _accounts.Any(a => a.Mail == form["email"]) ? "Success" : "Unregistered" }));
        }

        // Reads the form body, answers with the handler's object as JSON; one request at a time.
        private Reply Form(HttpListenerRequest request, Func<NameValueCollection, object> handler)
        {
            NameValueCollection form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            lock (_accounts)
                return new Reply { ContentType = "application/json; charset=utf-8", Body = JsonSerializer.SerializeToUtf8Bytes(handler(form)) };
        }
    }
}

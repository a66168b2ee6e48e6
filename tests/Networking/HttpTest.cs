using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Ixvalin.Tests.Networking
{
    // Base of the networking tests: a small HTTP server on 127.0.0.1 (a free port) that serves the bytes a
    // test puts under a path, and frames run until the app's code has its answer.
    public abstract class HttpTest : EngineTest
    {
        protected readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        private readonly HttpListener _listener = new HttpListener();
        protected readonly string Host;

        protected HttpTest()
        {
            Host = "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(Host);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public override void Dispose()
        {
            _listener.Close();
            base.Dispose();
        }

        protected static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Runs frames (a millisecond apart in real time) until the condition holds; false after 10 s.
        protected static bool RunUntil(Func<bool> condition)
        {
            return EngineHost.RunUntil(() => { Thread.Sleep(1); return condition(); }, 10000);
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                byte[] body;
                lock (Files) Files.TryGetValue(context.Request.Url.AbsolutePath, out body);
                if (body == null)
                {
                    response.StatusCode = 404;
                    response.Close();
                    return;
                }
                response.ContentLength64 = body.Length;
                if (context.Request.HttpMethod != "HEAD") response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception)
            {
                response.Abort();
            }
        }
    }
}

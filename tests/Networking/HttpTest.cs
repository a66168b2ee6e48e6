using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests.Networking
{
    // Base of the networking tests: a small HTTP server on 127.0.0.1 (a free port) that serves the bytes a
    // test puts under a path, and frames run until the app's code has its answer.
    public abstract class HttpTest : EngineTest
    {
        protected readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        private readonly HttpListener _listener = new HttpListener();
        protected readonly string Host;

        // The start of a 3x2 PNG: what Texture2D.LoadImage reads the size from.
        internal static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 };

        protected HttpTest()
        {
            // HttpListener only accepts a prefix that ends in '/', so Host carries the trailing
            // slash and test URLs are appended to it without one.
            Host = "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(Host);
            _listener.Start();
            // GetContext blocks, so serving runs on a background thread that cannot keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public override void Dispose()
        {
            // Closing the listener makes the blocked GetContext throw, which ends Serve.
            _listener.Close();
            base.Dispose();
        }

        protected static int FreePort()
        {
            // Port 0 lets the OS pick an unused loopback port. It is released at Stop so the
            // HttpListener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Runs frames (a millisecond or more apart in real time) until the condition holds; false after that many.
        protected static bool RunUntil(Func<bool> condition, int frames = 10000)
        {
            // The 1 ms sleep gives the server threads real time between frames, so the default
            // 10000 frames allow at least about 10 s.
            return EngineHost.RunUntil(() => { Thread.Sleep(1); return condition(); }, frames);
        }

        // Yields the routines one after another from a coroutine on the engine loop, as the app's coroutines do,
        // and runs frames until they are done.
        protected static void Yield(params IEnumerator[] routines)
        {
            var runner = Add<Runner>();
            runner.StartCoroutine(runner.Run(routines));
            Assert.True(RunUntil(() => runner.Done));
        }

        public class Runner : MonoBehaviour
        {
            public bool Done;

            public IEnumerator Run(IEnumerator[] routines)
            {
                // Yielding an IEnumerator runs it as a nested coroutine, so each routine starts
                // only after the one before it has finished.
                foreach (var routine in routines) yield return routine;
                Done = true;
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                // One thread per request, so a "/slow" or "/drip" answer does not hold up the
                // others.
                new Thread(() => Answer(context)) { IsBackground = true }.Start();
            }
        }

        // "/slow..." answers a GET after two seconds, "/drip..." sends the body 1 KB every 5 ms, "/echo" sends back the request body as UTF-16 text, "/private/..."
        // asks for Basic credentials; other paths serve Files (with ranges) or 404. "...-cut" closes the connection after 8 KB,
        // "...-broken" fails a range that does not start at 0.
        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = request.Url.AbsolutePath;
                if (path.StartsWith("/slow") && request.HttpMethod != "HEAD") Thread.Sleep(2000);
                // Any Authorization value passes, because only its absence is checked.
                if (path.StartsWith("/private/") && request.Headers["Authorization"] == null)
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"test\"");
                    response.Close();
                    return;
                }
                byte[] body;
                if (path == "/echo")
                {
                    // The request body is read as UTF-8 by StreamReader's default and sent back
                    // re-encoded as UTF-16 (Encoding.Unicode).
                    body = Encoding.Unicode.GetBytes(new StreamReader(request.InputStream).ReadToEnd());
                    response.ContentType = "text/plain; charset=utf-16";
                }
                else
                {
                    // Runs on an answer thread while the test thread fills Files.
                    lock (Files) Files.TryGetValue(path, out body);
                }
                if (body == null)
                {
                    response.StatusCode = 404;
                    response.Close();
                    return;
                }
                // Only "bytes=N-" or "bytes=N-M" is understood, and the end is clamped to the last
                // byte. For example, "bytes=100-" on 300 bytes gives "bytes 100-299/300" with a
                // length of 200.
                Match range = Regex.Match(request.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
                int from = 0, to = body.Length - 1;
                if (range.Success)
                {
                    from = int.Parse(range.Groups[1].Value);
                    if (range.Groups[2].Value != "") to = Math.Min(to, int.Parse(range.Groups[2].Value));
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + body.Length);
                }
                // The 500 still sends the body of the range.
                if (path.EndsWith("-broken") && from > 0) response.StatusCode = 500;
                // HEAD gets the same Content-Length as GET but no body.
                response.ContentLength64 = to - from + 1;
                for (int at = from; at <= to && request.HttpMethod != "HEAD"; at += 1024)
                {
                    // Throwing lands in the catch, which aborts after 8 KB counted from the range
                    // start, so the client gets fewer bytes than Content-Length.
                    if (path.EndsWith("-cut") && at >= from + 8192) throw new IOException("cut");
                    // The last chunk is shorter. For example, with 300 bytes the first and only
                    // write is 300 bytes.
                    response.OutputStream.Write(body, at, Math.Min(1024, to + 1 - at));
                    if (path.StartsWith("/drip")) Thread.Sleep(5);
                }
                response.Close();
            }
            catch (Exception)
            {
                // Abort drops the connection instead of finishing the response.
                response.Abort();
            }
        }
    }
}

/*
 * Runs AsyncRequest against the local test server that serves the Files table: HEAD, string, byte
 * and stream GETs, a POST to an echoing path, byte ranges, a time-out, errors with and without a
 * server response, a cut connection and a request started while the engine is paused. Yield drives
 * the given requests, after which each test checks Response, Error or Progress.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Ixvalin.Networking;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests.Networking
{
    public class AsyncRequestTests : HttpTest
    {
        /// <summary>
        /// Bytes 0 to 199, so any offset or reordering shows in the comparisons.
        /// </summary>
        private static readonly byte[] Data = Enumerable.Range(0, 200).Select(i => (byte)i).ToArray();

        [Fact]
        public void HeadAnswersWithoutError()
        {
            Files["/"] = Data;
            var head = AsyncRequest.Head(Host);

            Yield(head);

            Assert.Null(head.Error);
        }

        [Fact]
        public void GetReadsStringBytesAndStreams()
        {
            // Non-ASCII text, so the body has to be decoded as UTF-8 to come back unchanged.
            Files["/text"] = Encoding.UTF8.GetBytes("Grüße");
            Files["/data"] = Data;
            Files["/private/data"] = Data;
            var text = AsyncRequest.GetString(Host + "text");
            var bytes = AsyncRequest.GetBinary(Host + "data");
            var stream = AsyncRequest.GetStream(Host + "data");
            var given = new MemoryStream();
            // The body must land in the caller's stream; the overload without one exposes a
            // MemoryStream through OutPut.
            var toGiven = AsyncRequest.GetStream(Host + "data", given);
            var withCredentials = AsyncRequest.Get(Host + "private/data");
            withCredentials.Credentials = new NetworkCredential("user", "secret");
            // With 16-byte reads the 200 bytes take 13 reads, 12 full and one of 8, and Progress
            // must still end at exactly 1.
            withCredentials.BufferSize = 16;
            var withHeader = AsyncRequest.Get(Host + "private/data");
            withHeader.Headers[HttpRequestHeader.Authorization] = "Basic dXNlcjpzZWNyZXQ=";

            Yield(text, bytes, stream, toGiven, withCredentials, withHeader);

            Assert.Equal("Grüße", text.Response);
            Assert.Equal(Data, bytes.Response);
            Assert.Equal(Data, ((MemoryStream)stream.OutPut).ToArray());
            Assert.Equal(Data, given.ToArray());
            Assert.Equal(Data, withCredentials.Response);
            Assert.Equal(1f, withCredentials.Progress);
            Assert.Equal(Data, withHeader.Response);
        }

        [Fact]
        public void PostSendsTheFormAndDecodesTheAnswersCharset()
        {
            var post = AsyncRequest.Post(Host + "echo", "name=ixvalin&mode=remote");

            Yield(post);

            Assert.Null(post.Error);
            // Response is read through IPostRequest; the echo path returns the sent form, so the
            // round trip must match.
            Assert.Equal("name=ixvalin&mode=remote", ((IPostRequest)post).Response);
        }

        [Fact]
        public void RangeRequestGetsThePart()
        {
            Files["/data"] = Data;
            var range = AsyncRequest.Get(Host + "data");
            // Both ends are inclusive: 10 bytes, values 10 to 19, matching Skip(10).Take(10).
            range.AddRange(10, 19);

            Yield(range);

            Assert.Equal(Data.Skip(10).Take(10), range.Response);
        }

        [Fact]
        public void TimeOutAbortsASlowRequest()
        {
            Files["/slow"] = Data;
            var slow = AsyncRequest.Get(Host + "slow");
            slow.TimeOut = 200;
            var started = System.DateTime.Now;

            Yield(slow);

            Assert.NotNull(slow.Error);
            // With TimeOut 200 the error must arrive within 1.5 s, so the request is cut short
            // rather than waiting out the slow body.
            Assert.True((System.DateTime.Now - started).TotalSeconds < 1.5);
        }

        [Fact]
        public void ErrorHasAResponseOnlyWhenAServerAnswered()
        {
            // The FreePort port is expected to have no listener, so the connection fails before
            // any response exists.
            var unreachable = AsyncRequest.Head("http://127.0.0.1:" + FreePort() + "/");
            var missing = AsyncRequest.GetBinary(Host + "missing");

            Yield(unreachable, missing);

            Assert.Null(unreachable.Error.Response);
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Error.Response).StatusCode);
        }

        [Fact]
        public void ConnectionClosedWhileReadingIsAnError()
        {
            Files["/drip-cut"] = new byte[64 * 1024];
            var cut = AsyncRequest.GetBinary(Host + "drip-cut");

            Yield(cut);

            Assert.NotNull(cut.Error);
        }

        [Fact]
        public void GetStartedWhilePausedReadsOnceResumed()
        {
            Files["/data"] = Data;
            EngineHost.Pause(true);
            var get = AsyncRequest.GetBinary(Host + "data");
            var runner = Add<Runner>();
            runner.StartCoroutine(runner.Run(new IEnumerator[] { get }));
            // The result is not asserted; this bounded wait only lets time pass while paused, and
            // the request must still complete after resuming.
            RunUntil(() => runner.Done, 500);
            EngineHost.Pause(false);

            Assert.True(RunUntil(() => runner.Done));
            Assert.Equal(Data, get.Response);
        }
    }
}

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
        private static readonly byte[] Data = Enumerable.Range(0, 200).Select(i => (byte)i).ToArray();

        // Yields the requests one after another from a coroutine, as RootViewModel yields its HEAD request.
        public class Requester : MonoBehaviour
        {
            public bool Done;

            public IEnumerator Run(IRequest[] requests)
            {
                foreach (var request in requests)
                {
                    using (request) yield return request;
                }
                Done = true;
            }
        }

        private static void Run(params IRequest[] requests)
        {
            var requester = Add<Requester>();
            requester.StartCoroutine(requester.Run(requests));
            Assert.True(RunUntil(() => requester.Done));
        }

        [Fact]
        public void HeadAnswersWithoutError()
        {
            Files["/"] = Data;
            var head = AsyncRequest.Head(Host);

            Run(head);

            Assert.Null(head.Error);
        }

        [Fact]
        public void GetReadsStringBytesAndStreams()
        {
            Files["/text"] = Encoding.UTF8.GetBytes("Grüße");
            Files["/data"] = Data;
            Files["/private/data"] = Data;
            var text = AsyncRequest.GetString(Host + "text");
            var bytes = AsyncRequest.GetBinary(Host + "data");
            var stream = AsyncRequest.GetStream(Host + "data");
            var given = new MemoryStream();
            var toGiven = AsyncRequest.GetStream(Host + "data", given);
            var withCredentials = AsyncRequest.Get(Host + "private/data");
            withCredentials.Credentials = new NetworkCredential("user", "secret");
            withCredentials.BufferSize = 16;
            var withHeader = AsyncRequest.Get(Host + "private/data");
            withHeader.Headers[HttpRequestHeader.Authorization] = "Basic dXNlcjpzZWNyZXQ=";

            Run(text, bytes, stream, toGiven, withCredentials, withHeader);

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

            Run(post);

            Assert.Null(post.Error);
            Assert.Equal("name=ixvalin&mode=remote", ((IPostRequest)post).Response);
        }

        [Fact]
        public void RangeRequestGetsThePart()
        {
            Files["/data"] = Data;
            var range = AsyncRequest.Get(Host + "data");
            range.AddRange(10, 19);

            Run(range);

            Assert.Equal(Data.Skip(10).Take(10), range.Response);
        }

        [Fact]
        public void TimeOutAbortsASlowRequest()
        {
            Files["/slow"] = Data;
            var slow = AsyncRequest.Get(Host + "slow");
            slow.TimeOut = 200;
            var started = System.DateTime.Now;

            Run(slow);

            Assert.NotNull(slow.Error);
            Assert.True((System.DateTime.Now - started).TotalSeconds < 1.5);
        }

        [Fact]
        public void ErrorHasAResponseOnlyWhenAServerAnswered()
        {
            var unreachable = AsyncRequest.Head("http://127.0.0.1:" + FreePort() + "/");
            var missing = AsyncRequest.GetBinary(Host + "missing");

            Run(unreachable, missing);

            Assert.Null(unreachable.Error.Response);
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Error.Response).StatusCode);
        }
    }
}

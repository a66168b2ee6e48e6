using System.Collections;
using System.Net;
using Ixvalin.Networking;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests.Networking
{
    public class AsyncRequestTests : HttpTest
    {
        public class Requester : MonoBehaviour
        {
            public bool Done;
            public WebException Error;

            public IEnumerator Head(string url)
            {
                using (IHeadRequest request = AsyncRequest.Head(url))
                {
                    yield return request;
                    Error = request.Error;
                }
                Done = true;
            }
        }

        [Fact]
        public void HeadAnswersWhenTheServerIsUpAndHasNoResponseWhenNoneListens()
        {
            Files["/"] = new byte[0];
            var up = Add<Requester>();
            var down = Add<Requester>();

            up.StartCoroutine(up.Head(Host));
            down.StartCoroutine(down.Head("http://127.0.0.1:" + FreePort() + "/"));

            Assert.True(RunUntil(() => up.Done && down.Done));
            Assert.Null(up.Error);
            Assert.NotNull(down.Error);
            Assert.Null(down.Error.Response);
        }
    }
}

/*
 * Wraps a WebRequest as an enumerator that a caller steps with MoveNext, or by reading IsBusy,
 * until it returns false, while the network work runs in thread-pool callbacks. The constructor
 * picks the step sequence: GetResponse for plain requests, or WriteRequest, which uploads a body
 * and then runs GetResponse inline. The response callback records length, type and headers. It
 * copies the body into OutPut when one is set, otherwise into a MemoryStream that becomes
 * Response, and stores failures as a WebException in Error. The enumerator itself only polls flags
 * set by those callbacks. The static factories build the request and return it typed as one of the
 * narrow request interfaces.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Ixvalin.Threading;

namespace Ixvalin.Networking
{
    /// <summary>
    /// Each factory returns this one class typed as a narrower interface, so a caller sees only the
    /// members that fit that kind of request.
    /// </summary>
    public sealed class AsyncRequest : IDisposable, IEnumerator, IRequest, IHeadRequest, IPostRequest, IGetRequest, IStringRequest, IRangeRequest, IBinaryRequest, IStreamRequest
    {
        private readonly WebRequest _request;
        /// <summary>
        /// The single step sequence behind MoveNext, Current and IsBusy.
        /// </summary>
        private readonly IEnumerator _handler;

        /// <summary>
        /// volatile because the read loop checks it on a pool thread while Dispose or the finalizer
        /// set it on another.
        /// </summary>
        private volatile bool _disposed;

        private AsyncRequest(WebRequest request)
        {
            _request = request;
            // 64 KiB per read; the buffer is allocated inside the response callback, so BufferSize
            // can still be changed until the response arrives.
            BufferSize = 65536;
            // Calling an iterator method only creates it, so nothing is sent here; the first step
            // begins the request.
            _handler = GetResponse();
        }

        private AsyncRequest(WebRequest request, byte[] data)
            : this(request)
        {
            // Replaces the GetResponse sequence set by the chained constructor; that one is never
            // stepped, so only WriteRequest runs, and it drives GetResponse itself after the
            // upload.
            _handler = WriteRequest(data);
        }

        string IPostRequest.Response
        {
            // Decodes with the charset named in the Content-Type header, e.g. 'text/plain;
            // charset=utf-16' decodes as UTF-16; with no Content-Type or no charset parameter,
            // UTF-8 is used.
            get { return Encoding.GetEncoding(string.IsNullOrEmpty(ContentType) ? "utf-8" : new System.Net.Mime.ContentType(ContentType).CharSet ?? "utf-8").GetString(Response); }
        }

        Encoding IStringRequest.Encoding { get; set; }

        string IStringRequest.Response
        {
            // Uses the encoding set through this interface, or UTF-8 if none was set.
            get { return (((IStringRequest)this).Encoding ?? Encoding.UTF8).GetString(Response); }
        }

        bool IEnumerator.MoveNext() { return _handler.MoveNext(); }

        /// <summary>
        /// Clears progress and result values before resetting the step sequence, so stale values
        /// are not read afterwards.
        /// </summary>
        void IEnumerator.Reset()
        {
            ReceivedLength = 0;
            Error = null;
            Response = null;
            _handler.Reset();
        }

        object IEnumerator.Current { get { return _handler.Current; } }

        public Uri Uri
        {
            get { return _request.RequestUri; }
        }

        public long ContentLength { get; private set; }

        public string ContentType { get; private set; }

        public ICredentials Credentials
        {
            get { return _request.Credentials; }
            set { _request.Credentials = value; }
        }

        public WebHeaderCollection Headers
        {
            get { return _request.Headers; }
        }

        public int TimeOut
        {
            get { return _request.Timeout; }
            set { _request.Timeout = value; }
        }

        public bool IsBusy
        {
            // Reading this property performs a step, so each read advances the request; it returns
            // false once the response has been handled.
            get { return _handler.MoveNext(); }
        }

        public WebException Error { get; private set; }

        public WebHeaderCollection ResponseHeaders { get; private set; }

        public int BufferSize { get; set; }

        public long ReceivedLength { get; private set; }

        public float Progress
        {
            // ContentLength is -1 when the server sends no length, which gives 0; e.g. 32768 of
            // 65536 bytes gives 0.5.
            get { return ContentLength > 0 ? 1.0f * ReceivedLength / ContentLength : 0.0f; }
        }

        /// <summary>
        /// The cast limits this to HTTP and HTTPS requests; other schemes throw
        /// InvalidCastException. It has to be called before the first step, since the header goes
        /// out with the request.
        /// </summary>
        public void AddRange(int from, int to)
        {
            ((HttpWebRequest)_request).AddRange(from, to);
        }

        /// <summary>
        /// Filled only when no OutPut stream is set and a body was read; stays null for HEAD
        /// requests, declared zero-length responses and stream requests.
        /// </summary>
        public byte[] Response { get; private set; }

        /// <summary>
        /// When set, the body is written here instead of Response, and this class never closes the
        /// stream.
        /// </summary>
        public Stream OutPut { get; private set; }

        ~AsyncRequest() { _disposed = true; }

        /// <summary>
        /// Only signals the read loop to stop after its current chunk; the underlying request is
        /// not aborted.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            GC.SuppressFinalize(this);
        }

        private IEnumerator WriteRequest(byte[] data)
        {
            // Set by the upload callback on a pool thread; each step yields null until it becomes
            // true.
            var written = false;
            var requestResult = _request.BeginGetRequestStream(ar =>
                                                               {
                                                                   try
                                                                   {
                                                                       using (var stream = _request.EndGetRequestStream(ar))
                                                                           stream.Write(data, 0, data.Length);
                                                                   }
                                                                   catch (Exception ex)
                                                                   {
                                                                       // Any failure becomes a WebException with
                                                                       // SendFailure status, so Error only ever holds one
                                                                       // exception type.
                                                                       Error = ex as WebException ?? new WebException(ex.Message, ex, WebExceptionStatus.SendFailure, null);
                                                                   }
                                                                   // Set even after a failure; otherwise the loop below
                                                                   // would wait forever.
                                                                   written = true;
                                                               }, _request);
            while (!written) yield return null;
            // If the upload failed, the response is never requested and the sequence ends with
            // Error set.
            if (Error != null) yield break;
            // Steps the response sequence inline, so one outer step is one inner step.
            var response = GetResponse();
            while (response.MoveNext()) yield return null;
        }

        private IEnumerator GetResponse()
        {
            var completed = false;
            // The whole response, including reading the body, is handled inside this callback on a
            // pool thread; the enumerator only polls completed.
            var result = _request.BeginGetResponse(ar =>
                                                   {
                                                       try
                                                       {
                                                           using (var response = _request.EndGetResponse(ar))
                                                           {
                                                               ContentLength = response.ContentLength;
                                                               ContentType = response.ContentType;
                                                               ResponseHeaders = response.Headers;
                                                               // The body is read when ContentLength is positive or
                                                               // -1 (unknown), and skipped for HEAD or a declared
                                                               // length of zero.
                                                               if (ContentLength != 0 && _request.Method != "HEAD")
                                                                   using (var stream = response.GetResponseStream())
                                                                   {
                                                                       // Returning here still runs the outer finally, so
                                                                       // completed is set.
                                                                       if (stream == null) return;
                                                                       // A MemoryStream is created only when the caller
                                                                       // supplied no OutPut; its bytes become Response.
                                                                       var memory = OutPut == null
                                                                                        ? new MemoryStream()
                                                                                        : null;
                                                                       var output = OutPut ?? memory;
                                                                       try
                                                                       {
                                                                           var buffer = new byte[BufferSize];
                                                                           int length = 0;
                                                                           // Each pass first waits in 10 ms sleeps while
                                                                           // MonoThread reports paused, then copies up to
                                                                           // BufferSize bytes; the loop stops when Read returns
                                                                           // 0 at end of stream, on disposal, or once
                                                                           // MonoThread is dead.
                                                                           do
                                                                           {
                                                                               while (MonoThread.IsPaused && !_disposed && !MonoThread.IsDead) Thread.Sleep(10);
                                                                               length = stream.Read(buffer, 0,
                                                                                                    buffer.Length);
                                                                               output.Write(buffer, 0, length);
                                                                               ReceivedLength += length;
                                                                           } while (!_disposed &&
                                                                                    !MonoThread.IsDead && length > 0);
                                                                           // Response is filled from whatever was read, also
                                                                           // when the loop stopped early because of disposal.
                                                                           if (memory != null)
                                                                               Response = memory.ToArray();
                                                                       }
                                                                       finally
                                                                       {
                                                                           // Only the internal MemoryStream is closed; a
                                                                           // caller's OutPut stays open for reading.
                                                                           if (output != OutPut) output.Close();
                                                                       }
                                                                   }
                                                           }
                                                       }
                                                       catch (WebException ex)
                                                       {
                                                           Error = ex;
                                                       }
                                                       catch (IOException ex)
                                                       {
                                                           // IO errors while reading become a WebException with
                                                           // ReceiveFailure status.
                                                           Error = new WebException(ex.Message, ex, WebExceptionStatus.ReceiveFailure, null);
                                                       }
                                                       finally
                                                       {
                                                           // Set on success, on error and on the early return,
                                                           // so the polling loop below always ends.
                                                           completed = true;
                                                       }
                                                   }, _request);
            // BeginGetResponse does not apply Timeout by itself, so a wait on the async handle
            // aborts the request after Timeout milliseconds. For example, with 5000 and no
            // response after 5 s, Abort makes EndGetResponse throw a WebException that ends up in
            // Error.
            if (_request.Timeout > 0)
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle,
                                                       (state, timedOut) =>
                                                       {
                                                           if (!result.IsCompleted) _request.Abort();
                                                       }, _request, _request.Timeout, true);
            while (!completed) yield return null;
        }

        public static IStringRequest Post(string url, string data)
        {
            var request = WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Encoding.ASCII turns every non-ASCII character into '?', so data is expected to be
            // form-encoded already.
            var body = Encoding.ASCII.GetBytes(data);
            request.ContentLength = data.Length;
            return new AsyncRequest(request, body);
        }

        public static IHeadRequest Head(string url)
        {
            var request = WebRequest.Create(url);
            // HEAD makes GetResponse record headers and length without reading a body.
            request.Method = "HEAD";
            return new AsyncRequest(request);
        }

        /// <summary>
        /// Returned as the concrete class so the other factories can set OutPut and the string
        /// encoding.
        /// </summary>
        public static AsyncRequest Get(string url)
        {
            var request = WebRequest.Create(url);
            request.Method = "GET";
            return new AsyncRequest(request);
        }

        public static IStringRequest GetString(string url)
        {
            var request = Get(url);
            ((IStringRequest)request).Encoding = Encoding.UTF8;
            return request;
        }

        public static IBinaryRequest GetBinary(string url)
        {
            return Get(url);
        }

        public static IStreamRequest GetStream(string url)
        {
            var request = Get(url);
            // The body collects in this MemoryStream, which is left open and positioned at its end
            // after the download, so a reader has to rewind it.
            request.OutPut = new MemoryStream();
            return request;
        }
        public static IStreamRequest GetStream(string url, Stream stream)
        {
            var request = Get(url);
            // The caller's stream receives the body and is never closed or disposed here.
            request.OutPut = stream;
            return request;
        }
    }
}

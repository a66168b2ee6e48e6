/*
 * Downloads a URL into a byte array with a WebRequest and a DownloaderToken, adding pause, resume
 * and speed figures. The first step sends the request and sets Running. The response callback, on
 * a pool thread, stores the response metadata, creates Token and starts its read chain. Later
 * steps poll Token and copy its speed while it reads. When the token finishes, an error sets
 * Error. Otherwise State passes through AsyncCompleted while Complete copies the buffered bytes
 * into Data and calls OnSynchronize, then becomes Completed. Stepping continues while State is
 * below Completed.
 */
using System;
using System.Net;

namespace Ixvalin.Networking
{
    [Obsolete]
    public class ResumableBinaryDownloader : Downloader
    {
        public ResumableBinaryDownloader(string url)
            : this(url, 0)
        {
        }

        public ResumableBinaryDownloader(string url, uint retryTimes)
            : base(url, retryTimes)
        {
        }

        protected DownloaderToken Token { get; private set; }

        public byte[] Data { get; private set; }

        public override double CurrentSpeed { get; protected set; }

        public override double PeakSpeed { get; protected set; }

        /// <summary>
        /// Bytes counted by the token, 0 until the response arrives.
        /// </summary>
        public override long ReceivedLength { get { return Token == null ? 0 : Token.ReceivedLength; } }

        public sealed override void Dispose()
        {
            // Repeated calls, including the one from the finalizer, release the token only once.
            if (Disposed) return;

            try
            {
                if (Token != null) Token.Dispose();
            }
            finally
            {
                base.Dispose();
            }
        }

        public override void Cancel()
        {
            // Once the body has been fully read, Cancel is ignored.
            if (State >= DownloadState.AsyncCompleted) return;

            if (Token != null) Token.Dispose();

            State = DownloadState.Cancelled;
        }

        public override void Pause()
        {
            // Before the response arrives there is no token, so Pause and Resume do nothing.
            if (Token == null) return;
            Token.Pause();
            State = DownloadState.Paused;
        }

        public override void Resume()
        {
            if (Token == null) return;
            Token.Resume();
            State = DownloadState.Running;
        }

        private void Start()
        {
            try
            {
                var request = WebRequest.Create(Url);

                // Copies the headers collected by AddHeader and SetHeader onto the request.
                foreach (var name in RequestHeaders.AllKeys)
                    request.Headers.Set(name, RequestHeaders[name]);

                request.BeginGetResponse(ResponseCallback, request);
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        /// <summary>
        /// Hook for subclasses, run after Data is filled and before State becomes Completed; a
        /// throw here goes to OnException.
        /// </summary>
        protected virtual void OnSynchronize()
        {}

        private void Complete()
        {
            try
            {
                // The token's output is the MemoryStream from its short constructor; rewinding it
                // and one Read copy everything received.
                Data = new byte[Token.ReceivedLength];
                Token.Output.Position = 0;
                Token.Output.Read(Data, 0, Data.Length);
                OnSynchronize();
                State = DownloadState.Completed;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        protected override bool MoveNext()
        {
            if (State == DownloadState.Initializing)
            {
                Start();
                State = DownloadState.Running;
            }

            if (State == DownloadState.Running)
            {
                // Token is still null while the response is pending, so stepping continues.
                if (Token == null) return true;

                if (Token.Completed)
                {
                    CurrentSpeed = 0;
                    if (Token.Exception != null)
                    {
                        State = DownloadState.Error;
                    }
                    else
                    {
                        State = DownloadState.AsyncCompleted;
                        Complete();
                    }
                }
                else
                {
                    CurrentSpeed = Token.CurrentSpeed;
                    // PeakSpeed is the highest per-read speed seen at any step.
                    PeakSpeed = Math.Max(CurrentSpeed, PeakSpeed);
                }
            }

            return State < DownloadState.Completed;
        }

        private void ResponseCallback(IAsyncResult ar)
        {
            try
            {
                var request = (WebRequest)ar.AsyncState;
                var response = request.EndGetResponse(ar);
                var input = response.GetResponseStream();

                ContentType = response.ContentType;
                ContentLength = response.ContentLength;
                ResponseHeaders = response.Headers;

                // The short constructor makes 4096-byte reads into a MemoryStream.
                Token = new DownloaderToken(response.ContentType, response.ContentLength, response.ResponseUri, response.Headers, input);
                Token.BeginRead();
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }
    }
}

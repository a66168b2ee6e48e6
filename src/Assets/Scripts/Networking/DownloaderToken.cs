/*
 * A ReadWriteToken that can stop between reads and measures the speed of each read. Pause only
 * sets a flag: the read already in flight finishes, and its callback's BeginRead call returns
 * without reading, which ends the chain. Resume clears the flag and starts a new read. Each
 * callback divides the bytes just read by the time since that read began.
 */
using System;
using System.IO;
using System.Net;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class DownloaderToken : ReadWriteToken
    {
        public DownloaderToken(string contentType, long contentLength, Uri uri, WebHeaderCollection headers, Stream input)
            : base(contentType, contentLength, uri, headers, input)
        { }

        public DownloaderToken(string contentType, long contentLength, Uri uri, WebHeaderCollection headers, int bufferSize, Stream input, Stream output)
            : base(contentType, contentLength, uri, headers, bufferSize, input, output)
        { }

        public bool Paused { get; private set; }

        private int LastReceivedLength { get; set; }

        private DateTime LastReceivedTime { get; set; }

        public double CurrentSpeed { get; private set; }

        ~DownloaderToken() {
            Dispose();
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Resume()
        {
            Paused = false;
            BeginRead();
        }

        public override void BeginRead()
        {
            if (Paused) return;
            LastReceivedTime = DateTime.Now;
            base.BeginRead();
        }

        protected override void ReadCallback(IAsyncResult ar)
        {
            var token = (DownloaderToken)ar.AsyncState;

            try
            {
                LastReceivedLength = token.Input.EndRead(ar);

                var elapsedSeconds = (DateTime.Now - LastReceivedTime).TotalSeconds;

                // E.g. 4096 bytes after 0.02 s gives 204800 B/s; an elapsed time of zero keeps the
                // previous value.
                CurrentSpeed = elapsedSeconds > 0 ? LastReceivedLength / elapsedSeconds : CurrentSpeed;

                LastReceivedTime = DateTime.Now;

                if(LastReceivedLength > 0) token.Output.Write(token.Buffer, 0, LastReceivedLength);

                token.ReceivedLength += LastReceivedLength;

                // Same chaining and end rule as ReadWriteToken, repeated here so the speed
                // sampling above runs on every read.
                if (LastReceivedLength > 0 && (token.ContentLength < 0 || token.ReceivedLength < token.ContentLength))
                {
                    token.BeginRead();
                }
                else
                {
                    // With a known length, ending early is an error: e.g. a declared 1000 bytes
                    // and a stream that ends at 800 set EndOfStreamException.
                    if (token.ReceivedLength < token.ContentLength) token.Exception = new EndOfStreamException();
                    token.Completed = true;
                }
            }
            catch (Exception ex)
            {
                token.Exception = ex;
                token.Completed = true;
            }
        }
    }
}

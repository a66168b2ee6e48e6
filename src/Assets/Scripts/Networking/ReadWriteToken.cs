/*
 * Copies an input stream into an output stream through a chain of asynchronous reads. BeginRead
 * starts one read into Buffer, and ReadCallback writes what arrived, adds it to ReceivedLength and
 * starts the next read. A polling caller learns of the end through Completed and Exception, which
 * are set on the thread that ran the callback. Dispose disposes both streams, so the output has to
 * be read first.
 */
using System;
using System.IO;
using System.Net;

namespace Ixvalin.Networking
{
    [Obsolete]
    public class ReadWriteToken : IDisposable
    {
        public ReadWriteToken(string contentType, long contentLength, Uri uri, WebHeaderCollection headers, Stream input)
            : this(contentType, contentLength, uri, headers, 4096, input, new MemoryStream())
        {}

        public ReadWriteToken(string contentType, long contentLength, Uri uri, WebHeaderCollection headers, int bufferSize, Stream input, Stream output)
        {
            ContentType = contentType;
            ContentLength = contentLength;
            Uri = uri;
            Headers = headers;
            Buffer = new byte[bufferSize];
            BufferSize = bufferSize;
            Input = input;
            Output = output;
        }

        public string ContentType { get; private set; }
        
        public long ContentLength { get; private set; }
        
        public long ReceivedLength { get; protected set; }
        
        public Uri Uri { get; private set; }
        
        public WebHeaderCollection Headers { get; private set; }
        
        public byte[] Buffer { get; private set; }
        
        public int BufferSize { get; private set; }
        
        public Stream Input { get; private set; }
        
        public Stream Output { get; private set; }
        
        public bool Completed { get; protected set; }
        
        public Exception Exception { get; protected set; }

        /// <summary>
        /// The finalizer disposes both streams as well.
        /// </summary>
        ~ReadWriteToken() { Dispose(); }

        public virtual void BeginRead()
        {
            try
            {
                // Passing this as the state lets the callback find the token; a synchronous
                // failure ends the copy at once.
                Input.BeginRead(Buffer, 0, BufferSize, ReadCallback, this);
            }
            catch (Exception ex)
            {
                Exception = ex;
                Completed = true;
            }
        }

        protected virtual void ReadCallback(IAsyncResult ar)
        {
            var token = (ReadWriteToken)ar.AsyncState;

            try
            {
                var length = token.Input.EndRead(ar);

                if (length > 0) token.Output.Write(token.Buffer, 0, length);

                token.ReceivedLength += length;

                // Continues while data arrives and the declared length is unknown (-1) or not yet
                // reached. E.g. 10000 bytes with a 4096 buffer take reads of 4096, 4096 and 1808,
                // then stop without a fourth read.
                if (length > 0 && (token.ContentLength < 0 || token.ReceivedLength < token.ContentLength))
                {
                    token.BeginRead();
                }
                else
                {
                    // A stream that ends before the declared length is reported as
                    // EndOfStreamException.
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

        public void Dispose()
        {
            if (Input != null) Input.Dispose();
            if (Output != null) Output.Dispose();
        }
    }
}

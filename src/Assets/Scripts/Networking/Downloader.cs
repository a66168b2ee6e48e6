/*
 * Base class for step-driven downloads. A subclass implements MoveNext, which the IEnumerator
 * step, Run and IsBusy all reach, and Cancel. This class holds the URL, request headers for
 * subclasses to send, response metadata and a State whose setter stamps start and finish times.
 * Elapsed time, average speed and the remaining-time estimate come from those stamps and the byte
 * counts. OnException is the shared failure path for subclasses and for GetHeaders: it records the
 * exception, sets Error and disposes.
 */
using System;
using System.Collections;
using System.Net;

namespace Ixvalin.Networking
{
    [Obsolete]
    public abstract class Downloader : IEnumerator, IDisposable
    {
        private DownloadState _state;

        protected Downloader(string url, uint retryTimes)
        {
            Url = url;
            RetryTimes = retryTimes;
            RequestHeaders = new WebHeaderCollection();
        }

        bool IEnumerator.MoveNext()
        {
            return MoveNext();
        }

        void IEnumerator.Reset()
        { }

        object IEnumerator.Current
        {
            // Always null; the enumerator is only used to step the download.
            get { return null; }
        }

        public string Url { get; private set; }

        public uint RetryTimes { get; protected set; }

        public string ContentType { get; protected set; }

        public long ContentLength { get; protected set; }

        /// <summary>
        /// Virtual so a subclass can report the bytes counted by its own reader instead of storing
        /// them.
        /// </summary>
        public virtual long ReceivedLength { get; protected set; }

        public float Progress
        {
            // A ContentLength of -1 or 0 gives 0; e.g. 250000 of 1000000 bytes gives 0.25.
            get { return ContentLength > 0 ? 1.0f * ReceivedLength / ContentLength : 0.0f; }
        }

        /// <summary>
        /// Filled by AddHeader and SetHeader for subclasses to copy onto their request.
        /// </summary>
        protected WebHeaderCollection RequestHeaders { get; private set; }

        public WebHeaderCollection ResponseHeaders { get; protected set; }

        protected bool Disposed { get; private set; }

        public DownloadState State
        {
            get { return _state; }
            // The comparisons below use DownloadState's declared order and treat states below
            // Completed as unfinished.
            protected set
            {
                switch (value)
                {
                    case DownloadState.Running:
                        // Only the first move out of Initializing stamps the start, so Running
                        // after Paused keeps the original time.
                        if (_state == DownloadState.Initializing) StartedTime = DateTime.Now;
                        break;
                    case DownloadState.Completed:
                    case DownloadState.Cancelled:
                    case DownloadState.Error:
                        // Stamped only when the previous state was unfinished.
                        if (_state < DownloadState.Completed) CompletedTime = DateTime.Now;
                        break;
                }

                _state = value;
            }
        }

        public Exception Exception { get; private set; }

        public DateTime StartedTime { get; private set; }

        public DateTime CompletedTime { get; private set; }

        public double ElapsedSeconds
        {
            get
            {
                // Measured up to now for every state except Completed, so it keeps growing for a
                // running, paused, cancelled or failed download.
                return State == DownloadState.Completed ? (CompletedTime - StartedTime).TotalSeconds
                    : (DateTime.Now - StartedTime).TotalSeconds;
            }
        }

        public double EstimatedSeconds
        {
            // Remaining bytes divided by average speed: e.g. 1000000 bytes in total with 250000
            // received in 5 s gives 50000 B/s and 15 s left.
            get { return AverageSpeed > 0 ? (ContentLength - ReceivedLength) / AverageSpeed : 0; }
        }

        /// <summary>
        /// Throws unless a subclass overrides it, as ResumableBinaryDownloader does.
        /// </summary>
        public virtual double CurrentSpeed { get { throw new NotSupportedException(); } protected set { throw new NotSupportedException(); } }

        public double AverageSpeed
        {
            // Bytes per second since the start stamp.
            get { return ElapsedSeconds > 0 ? ReceivedLength / ElapsedSeconds : 0; }
        }

        public virtual double PeakSpeed { get { throw new NotSupportedException(); } protected set { throw new NotSupportedException(); } }

        public bool IsBusy
        {
            // Run returns this object, so reading IsBusy performs one step of the download.
            get { return Run().MoveNext(); }
        }

        ~Downloader()
        {
            // Calls the virtual Dispose, so a subclass's cleanup runs here too.
            Dispose();
        }

        public virtual void Dispose()
        {
            // Only marks the object; subclasses release their own resources and then call this.
            Disposed = true;
            GC.SuppressFinalize(this);
        }

        public abstract void Cancel();

        public IEnumerator Run()
        {
            return this;
        }

        protected abstract bool MoveNext();

        public virtual void Pause()
        {
            throw new NotSupportedException();
        }

        public virtual void Resume()
        {
            throw new NotSupportedException();
        }

        public virtual Downloader AddHeader(string name, string value)
        {
            // Add appends to any existing value of the header, while SetHeader replaces it; every
            // header method returns this for chaining.
            RequestHeaders.Add(name, value);
            return this;
        }

        public virtual Downloader AddHeader(HttpRequestHeader header, string value)
        {
            RequestHeaders.Add(header, value);
            return this;
        }

        public virtual Downloader SetHeader(string name, string value)
        {
            RequestHeaders.Set(name, value);
            return this;
        }

        public virtual Downloader SetHeader(HttpRequestHeader header, string value)
        {
            RequestHeaders.Set(header, value);
            return this;
        }

        public virtual Downloader RemoveHeader(string name, string value)
        {
            RequestHeaders.Remove(name);
            return this;
        }

        public virtual Downloader RemoveHeader(HttpRequestHeader header, string value)
        {
            RequestHeaders.Remove(header);
            return this;
        }

        public IEnumerator GetHeaders()
        {
            HttpWebRequest request;
            try
            {
                // A URL that is not HTTP or HTTPS fails the cast and reaches OnException through
                // the catch below.
                request = (HttpWebRequest)WebRequest.Create(new Uri(Url));
                request.Method = "HEAD";
                // The metadata is stored from a pool thread. The sequence then yields until
                // ResponseHeaders is set or a failure sets State to Error, and it ends on the
                // first step if ResponseHeaders was already set.
                request.BeginGetResponse(ar =>
                                             {
                                                 try
                                                 {
                                                     using (var response = request.EndGetResponse(ar))
                                                     {
                                                         ContentLength = response.ContentLength;
                                                         ContentType = response.ContentType;
                                                         ResponseHeaders = response.Headers;
                                                     }
                                                 }
                                                 catch (Exception ex)
                                                 {
                                                     OnException(ex);
                                                 }
                                             }, request);
            }
            catch (Exception ex)
            {
                // A failure to start the request ends the sequence at once.
                OnException(ex);
                yield break;
            }

            while (ResponseHeaders == null && State != DownloadState.Error) yield return null;
        }

        protected void OnException(Exception exception)
        {
            // Setting Error stamps CompletedTime if the download was unfinished, and Dispose also
            // runs any subclass cleanup.
            Exception = exception;
            State = DownloadState.Error;
            Dispose();
        }
    }

    /// <summary>
    /// Signature of the DownloadManager events, which pass the downloader concerned.
    /// </summary>
    [Obsolete]
    public delegate void DownloaderDelegate(Downloader downloader);
}

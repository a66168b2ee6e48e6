using System;
using System.ComponentModel;
using System.Net;

namespace Ixvalin.Networking
{
    [Obsolete]
    public abstract class WebClientDownloader : Downloader
    {
        /// <summary>
        /// Stays false through cancels, errors and retries; only a clean completion sets it.
        /// </summary>
        private volatile bool _succeeded;

        protected WebClientDownloader(string url, uint retryTimes)
            : base(url, retryTimes)
        {
            Client = new WebClient();
            Client.DownloadProgressChanged += OnDownloadProgressChanged;
        }

        protected WebClient Client { get; private set; }

        // Mono's WebClient (Unity's) reported DownloadData/DownloadString progress per chunk, to be added up, and
        // DownloadFile progress as a total. .NET's WebClient reports totals for all three, so it is not added up here.
        protected virtual bool AdditiveProgress
        {
            get { return true; }
        }

        public override void Cancel()
        {
            // Once the result has arrived (AsyncCompleted or any later state), cancelling no
            // longer touches the client.
            if (State >= DownloadState.AsyncCompleted) return;
            Client.CancelAsync();
            State = DownloadState.Cancelled;
        }

        public override void Dispose()
        {
            if (Disposed) return;
            try
            {
                Client.Dispose();
            }
            finally
            {
                // Runs even if disposing the client throws.
                base.Dispose();
            }
        }

        // Starts (and, on retry, restarts) the client's operation.
        protected abstract void Start();

        // Runs on the main thread once the result has arrived; an exception here goes to OnException.
        protected virtual void OnSynchronize()
        {
        }

        // True when the result may be read: not cancelled, no error, and no retry started.
        protected bool OnDownloadCompleted(object sender, AsyncCompletedEventArgs args)
        {
            if (args.Cancelled)
            {
                State = DownloadState.Cancelled;
            }
            else if (args.Error is WebException && RetryTimes > 0)
            {
                // Only WebExceptions are retried, on the same client; with retryTimes 2 there are
                // at most 3 attempts. _succeeded stays false, so the caller must not read this
                // attempt's result.
                RetryTimes--;
                Start();
            }
            else if (args.Error != null)
            {
                OnException(args.Error);
            }
            else
            {
                _succeeded = true;
            }
            return _succeeded;
        }

        protected override bool MoveNext()
        {
            if (State == DownloadState.Initializing)
            {
                // Subscribed after the subclass's handlers, so the result is stored before AsyncCompleted is seen.
                Client.DownloadDataCompleted += OnResultStored;
                Client.DownloadFileCompleted += OnResultStored;
                Client.DownloadStringCompleted += OnResultStored;
                State = DownloadState.Running;
                Start();
            }

            if (State == DownloadState.AsyncCompleted)
            {
                try
                {
                    OnSynchronize();
                    // OnSynchronize can change State; Completed is set only if it is still
                    // AsyncCompleted.
                    if (State == DownloadState.AsyncCompleted) State = DownloadState.Completed;
                }
                catch (Exception ex)
                {
                    OnException(ex);
                }
            }

            // Running and AsyncCompleted keep the enumerator going; Completed and any later state
            // end it.
            return State < DownloadState.Completed;
        }

        private void OnResultStored(object sender, AsyncCompletedEventArgs args)
        {
            // Requires Running so a Cancel that landed first is not overwritten.
            if (_succeeded && State == DownloadState.Running)
            {
                State = DownloadState.AsyncCompleted;
            }
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            // Each event overwrites both values; TotalBytesToReceive is -1 when the server sends
            // no length.
            ContentLength = args.TotalBytesToReceive;
            ReceivedLength = args.BytesReceived;
        }
    }
}

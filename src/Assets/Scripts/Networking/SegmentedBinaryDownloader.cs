/*
 * Downloads one URL into a byte array by splitting it into byte ranges fetched in parallel, one
 * WebClient per range. A caller drives it through MoveNext. First the GetHeaders enumerator runs
 * to its end, then every client starts. Completion callbacks mark segments done, and once all are
 * done State becomes AsyncCompleted. The next MoveNext then joins the pieces into Data. Clients
 * and BinarySegments share indexes, and each request carries its index as the user token so the
 * handlers find their segment.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;

namespace Ixvalin.Networking
{
    [Obsolete]
    public class SegmentedBinaryDownloader : Downloader
    {
        /// <summary>
        /// Built here but advanced only by MoveNext while State is Pending.
        /// </summary>
        private readonly IEnumerator _prepare;

        public SegmentedBinaryDownloader(string url)
            : this(url, 1)
        {
        }

        public SegmentedBinaryDownloader(string url, uint segments)
            : this(url, segments, 0)
        {
        }

        public SegmentedBinaryDownloader(string url, uint segments, uint retryTimes)
            : base(url, retryTimes)
        {
            // A count of 0 becomes 1, so there is always at least one segment and one client.
            segments = Math.Max(segments, 1);
            BinarySegments = new BinarySegment[segments];

            for (var i = 0; i < segments; i++)
            {
                BinarySegments[i] = new BinarySegment(i, retryTimes);
            }

            Clients = new WebClient[segments];

            for (var i = 0; i < Clients.Length; i++)
            {
                // Captured inside the loop so each lambda below refers to its own segment.
                var seg = BinarySegments[i];
                Clients[i] = new WebClient();
                Clients[i].DownloadProgressChanged += OnSegmentProgressChanged;
                Clients[i].DownloadDataCompleted += OnSegmentCompleted;
                // Lets Dispose skip clients that the completion handler has already disposed.
                Clients[i].Disposed += (sender, args) => seg.Disposed = true;
                Clients[i].RequestCreated += request =>
                {
                    foreach (var key in RequestHeaders.AllKeys)
                    {
                        request.Headers.Set(key, RequestHeaders[key]);
                    }

                    // Splits ContentLength evenly and gives the remainder to the last segment. For
                    // example, 1003 bytes over 4 segments gives chunk 250 and rem 3: segment 0
                    // asks for bytes 0-249 and segment 3 for bytes 750-1002 (253 bytes). Math.Max
                    // keeps the range end from falling below its start when a chunk is 0 bytes.
                    var chunk = ContentLength / BinarySegments.Length;
                    var rem = ContentLength % BinarySegments.Length;
                    seg.Position = seg.Index * chunk;
                    seg.ChunkSize = chunk + ((seg.Index == Clients.Length - 1) ? rem : 0);
                    ((HttpWebRequest)request).AddRange((int)seg.Position, (int)Math.Max(seg.Position, seg.ChunkSize + seg.Position - 1));
                };
            }

            // first check out get headers
            _prepare = GetHeaders();
        }

        protected WebClient[] Clients { get; private set; }

        protected BinarySegment[] BinarySegments { get; private set; }

        public byte[] Data { get; private set; }

        public override sealed long ReceivedLength
        {
            get
            {
                // Adds up each segment's latest progress count, so the total grows as the parallel
                // downloads advance.
                return BinarySegments.Sum(seg => seg.AvailableSize);
            }
        }

        private void OnSegmentCompleted(object sender,
            DownloadDataCompletedEventArgs args)
        {
            var userToken = (int)args.UserState;

            // Only a WebException that is not a cancellation is retried, and only while this
            // segment has retries left. The restart reuses the same client and index.
            if (args.Error is WebException && !args.Cancelled && BinarySegments[userToken].RetryTimes > 0)
            {
                BinarySegments[userToken].RetryTimes--;
                Start(userToken);
            }
            else
            {
                // Reached on success, on cancellation or on a final failure; the client is
                // finished in every case.
                Clients[userToken].Dispose();

                if (args.Cancelled)
                {
                    // A cancellation reported by one segment does not overwrite an error already
                    // recorded.
                    if (State != DownloadState.Error) State = DownloadState.Cancelled;
                }
                else if (args.Error != null)
                {
                    OnException(args.Error);
                }
                else
                {
                    BinarySegments[userToken].Data = args.Result;
                    BinarySegments[userToken].Completed = true;

                    // State moves on only when the last outstanding segment finishes, whatever
                    // order they arrive in.
                    if (BinarySegments.All(seg => seg.Completed))
                    {
                        State = DownloadState.AsyncCompleted;
                    }
                }
            }
        }

        private void OnSegmentProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            var userToken = (int)args.UserState;

            BinarySegments[userToken].AvailableSize = args.BytesReceived;
            // Late progress events must not drop State back to Running. This relies on
            // AsyncCompleted and later states sorting above Running.
            if (State < DownloadState.AsyncCompleted) State = DownloadState.Running;
        }

        private void Start()
        {
            try
            {
                for (var i = 0; i < Clients.Length; i++)
                {
                    // The index i travels as user state, and both event handlers cast it back to
                    // find the segment.
                    Clients[i].DownloadDataAsync(new Uri(Url), i);
                }
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        private void Start(int index)
        {
            try
            {
                Clients[index].DownloadDataAsync(new Uri(Url), index);
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        public override sealed void Cancel()
        {
            foreach (var client in Clients)
            {
                client.CancelAsync();
            }
        }

        protected virtual void OnSynchronize()
        {
        }

        private void Complete()
        {
            try
            {
                // Each segment is copied at the Position set by the request handler, so the pieces
                // land in order whatever order they arrived in.
                Data = new byte[ContentLength];

                foreach (var seg in BinarySegments)
                {
                    seg.Data.CopyTo(Data, seg.Position);
                }

                // Hook for subclasses to work on Data before State becomes Completed.
                OnSynchronize();
                State = DownloadState.Completed;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        protected override sealed bool MoveNext()
        {
            // Until the header enumerator is exhausted, this returns true without starting any
            // download.
            if (State == DownloadState.Pending)
            {
                if (_prepare.MoveNext())
                {
                    return true;
                }

                State = DownloadState.Running;
                Start();
            }

            if (State == DownloadState.AsyncCompleted)
            {
                Complete();
            }

            return State < DownloadState.Completed;
        }

        public override sealed void Dispose()
        {
            if (!Disposed)
            {
                try
                {
                    for (var i = 0; i < Clients.Length; i++)
                    {
                        // Busy clients are cancelled before disposal. Clients already disposed by
                        // the completion handler are skipped through the segment flag.
                        if (Clients[i].IsBusy)
                        {
                            Clients[i].CancelAsync();
                        }

                        if (!BinarySegments[i].Disposed)
                        {
                            Clients[i].Dispose();
                        }
                    }
                }
                finally
                {
                    // Placed in finally so the base cleanup runs even if cancelling or disposing a
                    // client throws.
                    base.Dispose();
                }
            }
        }
    }
}

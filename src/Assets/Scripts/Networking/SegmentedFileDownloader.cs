/*
 * Downloads one URL to disk by fetching byte ranges in parallel. Each WebClient writes its range
 * to its own part file, and the parts are then merged into FileName. A caller steps it with
 * MoveNext. The GetHeaders pass runs first, then all clients start, and completion callbacks set
 * AsyncCompleted once every part is on disk. Each later MoveNext advances the Merge iterator by
 * one step. Merge copies each part to its offset in the output file and deletes it, polling flags
 * that its asynchronous read and write callbacks clear.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class SegmentedFileDownloader : Downloader
    {
        /// <summary>
        /// Both enumerator bodies run only when MoveNext advances them, so building them here
        /// touches no file.
        /// </summary>
        private readonly IEnumerator _prepare;
        private readonly IEnumerator _merge;

        public SegmentedFileDownloader(string url)
            : this(url, 1)
        {
        }

        public SegmentedFileDownloader(string url, string fileName)
            : this(url, fileName, 1)
        {
        }

        public SegmentedFileDownloader(string url, uint segments)
            : this(url, segments, 0)
        {
        }

        public SegmentedFileDownloader(string url, string fileName, uint segments)
            : this(url, fileName, segments, 0)
        {
        }

        /// <summary>
        /// The file name is the last part of the URL's local path, relative to the current
        /// directory. For example, a path of /dir/a.zip gives a.zip.
        /// </summary>
        public SegmentedFileDownloader(string url, uint segments, uint retryTimes)
            : this(url, Path.GetFileName(new Uri(url).LocalPath), segments, retryTimes)
        {
        }

        public SegmentedFileDownloader(string url, string fileName, uint segments, uint retryTimes)
            : base(url, retryTimes)
        {
            FileName = fileName;
            // A count of 0 becomes 1, so there is always at least one segment and one client.
            segments = Math.Max(segments, 1);
            FileSegments = new FileSegment[segments];

            for (var i = 0; i < segments; i++)
            {
                // Part files are named after the target with a 1-based suffix, for example
                // a.zip.part1 and a.zip.part2 for two segments.
                FileSegments[i] = new FileSegment(i, retryTimes, fileName + ".part" + (i + 1));
            }

            Clients = new WebClient[segments];

            for (var i = 0; i < Clients.Length; i++)
            {
                // Captured inside the loop so each lambda below refers to its own segment.
                var seg = FileSegments[i];
                Clients[i] = new WebClient();
                Clients[i].DownloadProgressChanged += OnSegmentProgressChanged;
                Clients[i].DownloadFileCompleted += OnSegmentCompleted;
                // Lets Dispose skip clients that the completion handler has already disposed.
                Clients[i].Disposed += (sender, args) => seg.Disposed = true;
                Clients[i].RequestCreated += request =>
                {
                    foreach (var key in RequestHeaders.AllKeys)
                    {
                        request.Headers.Set(key, RequestHeaders[key]);
                    }

                    // Even split with the remainder on the last segment. For example, 10 bytes
                    // over 3 segments gives chunk 3 and rem 1, so the ranges are 0-2, 3-5 and 6-9.
                    // Merge later uses the Position and ChunkSize set here to size its buffer and
                    // to place the part.
                    var chunk = ContentLength / FileSegments.Length;
                    var rem = ContentLength % FileSegments.Length;
                    seg.Position = seg.Index * chunk;
                    seg.ChunkSize = chunk + ((seg.Index == Clients.Length - 1) ? rem : 0);
                    ((HttpWebRequest)request).AddRange((int)seg.Position, (int)Math.Max(seg.Position, seg.ChunkSize + seg.Position - 1));
                };
            }

            // first check out get headers
            _prepare = GetHeaders();

            // get merging ready
            _merge = Merge();
        }

        private WebClient[] Clients { get; set; }

        private FileSegment[] FileSegments { get; set; }

        public string FileName { get; private set; }

        public override long ReceivedLength
        {
            get
            {
                // Adds up each segment's latest progress count across the parallel downloads.
                return FileSegments.Sum(seg => seg.AvailableSize);
            }
        }

        private void OnSegmentCompleted(object sender,
            AsyncCompletedEventArgs args)
        {
            var userToken = (int)args.UserState;

            // Only a WebException that is not a cancellation is retried, and only while this
            // segment has retries left. The retry reuses the same client, index and part file.
            if (args.Error is WebException && !args.Cancelled && FileSegments[userToken].RetryTimes > 0)
            {
                FileSegments[userToken].RetryTimes--;
                Start(userToken);
            }
            else
            {
                // Reached on success, on cancellation or on a final failure; the client is
                // finished in every case.
                Clients[userToken].Dispose();

                if (args.Cancelled)
                {
                    // A cancellation from one segment does not overwrite an error already
                    // recorded.
                    if (State != DownloadState.Error) State = DownloadState.Cancelled;
                }
                else if (args.Error != null)
                {
                    OnException(args.Error);
                }
                else
                {
                    // No bytes are kept in memory here, because the segment's data is already in
                    // its part file.
                    FileSegments[userToken].Completed = true;

                    if (FileSegments.All(seg => seg.Completed))
                    {
                        State = DownloadState.AsyncCompleted;
                    }
                }
            }
        }

        private void OnSegmentProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            var userToken = (int)args.UserState;

            FileSegments[userToken].AvailableSize = args.BytesReceived;
            // Late progress events must not drop State back to Running once all parts are done.
            if (State < DownloadState.AsyncCompleted) State = DownloadState.Running;
        }

        private void Start()
        {
            try
            {
                for (var i = 0; i < Clients.Length; i++)
                {
                    // Each client writes to its own part file, with index i as user state so the
                    // handlers can find the segment.
                    Clients[i].DownloadFileAsync(new Uri(Url), FileSegments[i].FileName, i);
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
                Clients[index].DownloadFileAsync(new Uri(Url), FileSegments[index].FileName, index);
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        public override void Cancel()
        {
            foreach (var client in Clients)
            {
                client.CancelAsync();
            }
        }

        private IEnumerator Merge()
        {
            // The output is opened in a separate try/catch because yield return cannot appear
            // inside a try that has a catch. The using below has only a finally, which does allow
            // it. FileMode.Create truncates any existing file of that name.
            FileStream output = null;

            try
            {
                output = new FileStream(FileName, FileMode.Create);
            }
            catch (Exception ex)
            {
                OnException(ex);
                yield break;
            }

            using (output)
            {
                FileStream input;

                foreach (var segment in FileSegments)
                {
                    input = null;

                    try
                    {
                        // Part files are opened in segment order, and each one is read, written
                        // and deleted before the next is opened.
                        input = new FileStream(segment.FileName, FileMode.Open);
                    }
                    catch (Exception ex)
                    {
                        OnException(ex);
                        yield break;
                    }

                    using (input)
                    {
                        // The buffer is sized to the ChunkSize that the range request used for
                        // this segment.
                        var buffer = new byte[segment.ChunkSize];
                        // Set before the read starts and cleared by its callback. The loop below
                        // yields once per MoveNext until that happens.
                        segment.IsReading = true;

                        try
                        {
                            input.BeginRead(buffer, 0, buffer.Length, ar =>
                            {
                                try
                                {
                                    // The segment passed to BeginRead comes back as AsyncState, so
                                    // the callback clears that segment's flag.
                                    input.EndRead(ar);
                                    ((FileSegment)ar.AsyncState).IsReading = false;
                                }
                                catch (Exception ex)
                                {
                                    input.Close();
                                    output.Close();
                                    OnException(ex);
                                }
                            }, segment);
                        }
                        catch (Exception ex)
                        {
                            input.Close();
                            output.Close();
                            OnException(ex);
                            yield break;
                        }

                        while (segment.IsReading)
                        {
                            yield return null;
                        }

                        // The callbacks run outside the iterator and cannot end it, so State is
                        // checked after each wait.
                        if (State == DownloadState.Error)
                        {
                            yield break;
                        }

                        segment.IsWritting = true;

                        try
                        {
                            // Seeking to the segment's Position puts the part at its byte offset
                            // in the output.
                            output.Position = segment.Position;
                            output.BeginWrite(buffer, 0, buffer.Length, ar =>
                            {
                                try
                                {
                                    output.EndWrite(ar);
                                    ((FileSegment) ar.AsyncState).IsWritting = false;
                                }
                                catch (Exception ex)
                                {
                                    input.Close();
                                    output.Close();
                                    OnException(ex);
                                }
                            }, segment);
                        }
                        catch (Exception ex)
                        {
                            input.Close();
                            output.Close();
                            OnException(ex);
                            yield break;
                        }

                        while (segment.IsWritting)
                        {
                            yield return null;
                        }

                        if (State == DownloadState.Error)
                        {
                            yield break;
                        }
                    }

                    try
                    {
                        // A part file is deleted only after its bytes have been written to the
                        // output.
                        File.Delete(segment.FileName);
                    }
                    catch (Exception ex)
                    {
                        output.Close();
                        OnException(ex);
                        yield break;
                    }
                }
            }
        }

        protected override bool MoveNext()
        {
            if (State == DownloadState.Pending)
            {
                // Until the header enumerator is exhausted, this returns true without starting any
                // download.
                if (_prepare.MoveNext())
                {
                    return true;
                }

                State = DownloadState.Running;
                Start();
            }

            if (State == DownloadState.AsyncCompleted)
            {
                // merge all file segments exclusively 
                while (_merge.MoveNext())
                {
                    // Each MoveNext runs Merge only up to its next yield, so merging is spread
                    // over successive calls.
                    return true;
                }

                // Reached once Merge has run to its end, which is what lets MoveNext return false.
                State = DownloadState.Completed;
            }

            return State < DownloadState.Completed;
        }

        public override void Dispose()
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

                        if (!FileSegments[i].Disposed)
                        {
                            Clients[i].Dispose();
                        }

                        // Leftover part files are removed whether or not the download finished.
                        if (File.Exists(FileSegments[i].FileName))
                        {
                            File.Delete(FileSegments[i].FileName);
                        }

                        // The merged file is kept only when State is Completed; otherwise any
                        // partial output is deleted.
                        if (State != DownloadState.Completed && File.Exists(FileName))
                        {
                            File.Delete(FileName);
                        }
                    }
                }
                finally
                {
                    // Placed in finally so the base cleanup runs even if a cancel, dispose or
                    // delete throws.
                    base.Dispose();
                }
            }
        }
    }
}

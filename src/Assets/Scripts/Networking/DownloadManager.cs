/*
 * Runs a batch of Downloader objects as one enumerator that a caller steps until it returns false.
 * Downloaders are added with + and wait in a list. Each step first moves every waiting one to
 * running and raises DownloadStarted. It then polls each running one, which also advances it. A
 * busy downloader raises DownloadProgressChanged; one that has stopped moves to the completed or
 * error list and raises the matching event. Enumerating the manager yields only finished
 * downloaders, completed ones before failed ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class DownloadManager : IDisposable, IEnumerator, IEnumerable<Downloader>
    {
        private readonly List<Downloader> _waitingDownloaders = new List<Downloader>();
        private readonly List<Downloader> _runningDownloaders = new List<Downloader>();
        private readonly List<Downloader> _completedDownloaders = new List<Downloader>();
        private readonly List<Downloader> _errorDownloaders = new List<Downloader>();

        public DownloadManager()
        {}

        public event DownloaderDelegate DownloadStarted;

        public event DownloaderDelegate DownloadProgressChanged;

        public event DownloaderDelegate DownloadCompleted;

        public event DownloaderDelegate DownloadError;

        bool IEnumerator.MoveNext()
        {
            if (_waitingDownloaders.Count > 0)
            {
                // A downloader added after the previous step starts here, so one added after
                // MoveNext returned false only runs if the caller steps again.
                _runningDownloaders.AddRange(_waitingDownloaders);
                _waitingDownloaders.ForEach(OnDownloadStarted);
                _waitingDownloaders.Clear();
            }

            // Runs backwards so RemoveAt does not shift entries not yet visited.
            for (var i = _runningDownloaders.Count - 1; i >= 0; i--)
            {
                var downloader = _runningDownloaders[i];

                // Downloader.IsBusy performs that downloader's own step, so this poll is what
                // drives each download, once per manager step.
                if (downloader.IsBusy)
                {
                    OnDownloadProgressChanged(downloader);
                    continue;
                }

                _runningDownloaders.RemoveAt(i);

                // A downloader that stops in any other state, such as Cancelled, is dropped from
                // every list and raises no event.
                switch (downloader.State)
                {
                    case DownloadState.Completed:
                        OnDownloadCompleted(downloader);
                        _completedDownloaders.Add(downloader);
                        break;
                    case DownloadState.Error:
                        OnDownloadError(downloader);
                        _errorDownloaders.Add(downloader);
                        break;
                }
            }

            // True while anything is still running; waiting ones were already moved at the top.
            return _runningDownloaders.Count > 0;
        }

        void IEnumerator.Reset()
        {
        }

        object IEnumerator.Current { get { return null; } }

        IEnumerator<Downloader> IEnumerable<Downloader>.GetEnumerator()
        {
            return _completedDownloaders.Concat(_errorDownloaders).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<Downloader>)this).GetEnumerator();
        }

        public int Count { get { return WaitingCount + RunningCount + CompletedCount + ErrorCount; } }

        public int WaitingCount { get { return _waitingDownloaders.Count; } }

        public int RunningCount { get { return _runningDownloaders.Count; } }

        public int CompletedCount { get { return _completedDownloaders.Count; } }

        public int ErrorCount { get { return _errorDownloaders.Count; } }

        public float Progress
        {
            get
            {
                // Running downloaders count by their own fraction, finished ones (completed or
                // failed) as 1 each and waiting ones as 0. E.g. two completed, one failed and one
                // running at 0.5 give (0.5 + 3) / 4 = 0.875.
                return Count == 0 ? 0.0f : ((RunningCount > 0 ? _runningDownloaders.Sum(task => task.Progress) : 0.0f)
                       + CompletedCount + ErrorCount) / Count;
            }
        }

        public bool IsBusy
        {
            // Reading this property performs a full step: it raises events and moves downloaders
            // between lists.
            get { return ((IEnumerator)this).MoveNext(); }
        }

        public void Dispose()
        {
            // Only running downloaders are disposed; waiting and finished ones are just removed.
            _waitingDownloaders.Clear();

            foreach (var downloader in _runningDownloaders)
            {
                downloader.Dispose();
            }

            _runningDownloaders.Clear();
            _completedDownloaders.Clear();
            _errorDownloaders.Clear();
        }

        private void OnDownloadStarted(Downloader downloader)
        {
            if (DownloadStarted != null) DownloadStarted(downloader);
        }

        private void OnDownloadProgressChanged(Downloader downloader)
        {
            if (DownloadProgressChanged != null) DownloadProgressChanged(downloader);
        }

        private void OnDownloadCompleted(Downloader downloader)
        {
            if (DownloadCompleted != null) DownloadCompleted(downloader);
        }

        private void OnDownloadError(Downloader downloader)
        {
            if (DownloadError != null) DownloadError(downloader);
        }

        public static DownloadManager operator +(DownloadManager manager, Downloader downloader)
        {
            // Changes the manager in place and returns it, so manager += d works; adding the same
            // downloader twice puts it in the list twice.
            manager._waitingDownloaders.Add(downloader);

            return manager;
        }

        public static DownloadManager operator -(DownloadManager manager, Downloader downloader)
        {
            // Only a downloader that is still waiting can be withdrawn; one that has started is
            // unaffected.
            manager._waitingDownloaders.Remove(downloader);

            return manager;
        }
    }
}

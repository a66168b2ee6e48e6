/*
 * Redirects the completion and progress events of the async download calls to a private serial
 * context instead of the caller's. System.Net.WebClient captures SynchronizationContext.Current
 * when an async operation starts. WithEvents installs _events for just that call, then puts the
 * caller's context back. SerialContext queues each posted callback and drains the queue on one
 * thread-pool work item at a time, so handlers never overlap and run in posting order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace Ixvalin.Networking
{
    // A System.Net.WebClient that tells who wants to change its requests before they are sent (RequestCreated)
    // and raises its events one at a time in the order they happen, as they arrive on Unity's main thread.
    public class WebClient : System.Net.WebClient
    {
        /// <summary>
        /// Shared by every operation of this client, so events of back-to-back operations stay in
        /// one queue.
        /// </summary>
        private readonly SerialContext _events = new SerialContext();

        public event Action<WebRequest> RequestCreated;

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            // Runs before the base class uses the request, so headers or timeouts a subscriber
            // sets apply to it.
            if (RequestCreated != null) RequestCreated(request);
            return request;
        }

        public new void DownloadDataAsync(Uri address)
        {
            DownloadDataAsync(address, null);
        }

        public new void DownloadDataAsync(Uri address, object userToken)
        {
            WithEvents(() => base.DownloadDataAsync(address, userToken));
        }

        public new void DownloadFileAsync(Uri address, string fileName)
        {
            DownloadFileAsync(address, fileName, null);
        }

        public new void DownloadFileAsync(Uri address, string fileName, object userToken)
        {
            WithEvents(() => base.DownloadFileAsync(address, fileName, userToken));
        }

        public new void DownloadStringAsync(Uri address)
        {
            WithEvents(() => base.DownloadStringAsync(address));
        }

        // The operation started here posts its events to _events.
        private void WithEvents(Action start)
        {
            // Restored in finally, so the calling thread keeps its own context even when start
            // throws.
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_events);
            try
            {
                start();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private sealed class SerialContext : SynchronizationContext
        {
            private readonly Queue<KeyValuePair<SendOrPostCallback, object>> _queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();
            private bool _running;

            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (_queue)
                {
                    _queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));
                    // A drain is already scheduled or running and will take this item, so only one
                    // worker runs callbacks.
                    if (_running) return;
                    _running = true;
                }
                ThreadPool.QueueUserWorkItem(_ => Run());
            }

            private void Run()
            {
                var previous = Current;
                // Callbacks that post again see this context and join the same queue.
                SetSynchronizationContext(this);
                try
                {
                    while (true)
                    {
                        KeyValuePair<SendOrPostCallback, object> item;
                        lock (_queue)
                        {
                            if (_queue.Count == 0)
                            {
                                // Cleared under the same lock as the Count check: a concurrent
                                // Post either finds _running true before this point, or starts a
                                // new worker after it.
                                _running = false;
                                return;
                            }
                            item = _queue.Dequeue();
                        }
                        // Invoked outside the lock so Posts from other threads are not blocked
                        // while a callback runs.
                        item.Key(item.Value);
                    }
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }
    }
}

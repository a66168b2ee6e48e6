/*
 * Downloads a URL into a byte array through the base class's WebClient. Start begins the async
 * download, and the completion handler keeps the bytes only if the base completion check returns
 * true.
 */
using System;
using System.Net;

namespace Ixvalin.Networking
{
    [Obsolete]
    public class BinaryDownloader : WebClientDownloader
    {
        public BinaryDownloader(string url)
            : this(url, 0)
        {
        }

        public BinaryDownloader(string url, uint retryTimes)
            : base(url, retryTimes)
        {
            Client.DownloadDataCompleted += OnDownloadDataCompleted;
        }

        public byte[] Data { get; protected set; }

        protected virtual void OnDownloadDataCompleted(object sender, DownloadDataCompletedEventArgs args)
        {
            if (OnDownloadCompleted(sender, args)) Data = args.Result;
        }

        protected override void Start()
        {
            try
            {
                // A malformed Url makes the Uri constructor throw; the catch sends it to
                // OnException.
                Client.DownloadDataAsync(new Uri(Url));
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }
    }
}

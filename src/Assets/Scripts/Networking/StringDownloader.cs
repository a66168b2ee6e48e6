/*
 * Downloads a URL's body as text through the base class's Client, decoding it with the given
 * encoding or UTF-8 by default. Start begins the asynchronous download. The completion handler
 * stores the text in Data only when the base OnDownloadCompleted returns true.
 */
using System;
using System.Net;
using System.Text;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class StringDownloader : WebClientDownloader
    {
        public StringDownloader(string url)
            : this(url, Encoding.UTF8)
        {
        }

        public StringDownloader(string url, uint retryTimes)
            : this(url, Encoding.UTF8, retryTimes)
        {
        }

        public StringDownloader(string url, Encoding encoding)
            : this(url, encoding, 0)
        {
        }

        public StringDownloader(string url, Encoding encoding, uint retryTimes)
            : base(url, retryTimes)
        {
            Encoding = encoding;
            // Client.Encoding is what WebClient uses to turn the response bytes into the result
            // string.
            Client.Encoding = encoding;
            Client.DownloadStringCompleted += OnDownloadStringCompleted;
        }

        public string Data { get; private set; }

        public Encoding Encoding { get; private set; }

        private void OnDownloadStringCompleted(object sender, DownloadStringCompletedEventArgs args)
        {
            if (OnDownloadCompleted(sender, args))
            {
                Data = args.Result;
            }
        }

        protected override void Start()
        {
            try
            {
                Client.DownloadStringAsync(new Uri(Url));
            }
            catch (Exception ex)
            {
                // Exceptions thrown while starting, such as a malformed URL rejected by new Uri,
                // go to OnException instead of escaping Start.
                OnException(ex);
            }
        }
    }
}

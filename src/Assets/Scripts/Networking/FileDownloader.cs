/*
 * Saves a URL to a file through the base class's WebClient and hands the result to the base
 * completion handler.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class FileDownloader : WebClientDownloader
    {
        public FileDownloader(string url)
            : this(url, Path.GetFileName(new Uri(url).LocalPath), 0)
        {
        }

        public FileDownloader(string url, string fileName)
            : this(url, fileName, 0)
        {
        }

        public FileDownloader(string url, string fileName, uint retryTimes) : base(url, retryTimes)
        {
            FileName = fileName;
            Client.DownloadFileCompleted += OnDownloadFileCompleted;
        }

        public string FileName { get; private set; }
        protected override bool AdditiveProgress { get { return false; } }

        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            OnDownloadCompleted(sender, args);
        }

        protected override void Start()
        {
            try
            {
                // A malformed Url throws in the Uri constructor and goes to OnException.
                Client.DownloadFileAsync(new Uri(Url), FileName);
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }
    }
}

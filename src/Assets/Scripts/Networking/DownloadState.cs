namespace Ixvalin.Networking
{
    // The order counts: the downloaders compare states (before AsyncCompleted a download can still be cancelled,
    // before Completed it is busy). Initializing and Pending name one state, the first one of every downloader:
    // ResumableBinaryDownloader starts from Initializing, the segmented downloaders from Pending.
    public enum DownloadState
    {
        Initializing,
        /// <summary>
        /// Shares the value 0 with Initializing, so a switch can't list both as cases.
        /// </summary>
        Pending = Initializing,
        Running,
        Paused,
        AsyncCompleted,
        Completed,
        Cancelled,
        Error
    }
}

using System.Collections.Generic;

namespace Ixvalin.ComponentModel
{
    // An album of the remote catalogue as the album list shows it: its package URL (also the PlayerPrefs key of the
    // installed build), the local package path whose folder holds it unpacked, and its state.
    public class RemoteAlbum
    {
        /// <summary>
        /// Set once at construction; the Collection dictionary is kept as passed, not copied.
        /// </summary>
        public RemoteAlbum(string url, string path, string title, string cover, AlbumState state, int build, IDictionary<string, string> collection)
        {
            Url = url;
            Path = path;
            Title = title;
            Cover = cover;
            State = state;
            Build = build;
            Collection = collection;
        }

        public string Url { get; private set; }

        public string Path { get; private set; }

        public string Title { get; private set; }

        public string Cover { get; private set; }

        /// <summary>
        /// The state found when the catalogue loaded; RemoteAlbumViewModel tracks the live state
        /// itself.
        /// </summary>
        public AlbumState State { get; private set; }

        /// <summary>
        /// The catalogue's build number; a PlayerPrefs value at Url equal to it means UpToDate.
        /// </summary>
        public int Build { get; private set; }

        public IDictionary<string, string> Collection { get; private set; }
    }
}

using System.Collections.Generic;

namespace Ixvalin.ComponentModel
{
    // The remote catalogue at vuforia.remote.host (JSON): the albums (Database) and, per bundle, the targets whose
    // content it holds (Assets). Host is the prefix of every relative File and Cover.
    public class RemoteMap
    {
        /// <summary>
        /// One bundle and the target ids whose content it holds.
        /// </summary>
        public class Asset
        {
            public string File { get; set; }

            public string[] Targets { get; set; }
        }

        /// <summary>
        /// Joined by plain concatenation: Host "base/" plus File "a.tgz" gives "base/a.tgz"; no
        /// separator is added.
        /// </summary>
        public string Host { get; set; }

        public RemoteData[] Database { get; set; }

        public Asset[] Assets { get; set; }
    }

    // One album of the catalogue: its package, cover, title, build number and its targets (targetId -> image name).
    public class RemoteData
    {
        public string File { get; set; }

        public string Cover { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Compared for equality with the stored PlayerPrefs value; any difference marks the album
        /// Updatable.
        /// </summary>
        public int Build { get; set; }

        public Dictionary<string, string> Collection { get; set; }
    }
}

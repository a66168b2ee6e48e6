using System;

namespace Ixvalin.ComponentModel
{
    // A bookmarked image of the signed-in user (BookmarkListViewModel keeps them, the Bookmark view shows one).
    public class Bookmark
    {
        /// <summary>
        /// The key: add, remove and merge compare only IDs, and sync sends it along with Size.
        /// </summary>
        public int ID { get; set; }

        public string VuforiaID { get; set; }

        public string Name { get; set; }

        public float Size { get; set; }

        public string Source { get; set; }

        public DateTime DateTime { get; set; }
    }
}

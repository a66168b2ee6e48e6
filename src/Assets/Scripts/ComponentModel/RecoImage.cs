namespace Ixvalin.ComponentModel
{
    // A recognised target image as the server knows it (cloud recognition, bookmarks, comments).
    public class RecoImage
    {
        /// <summary>
        /// RemoveBookmark's reply names a removed bookmark by this ID.
        /// </summary>
        public int ID { get; set; }

        public string Name { get; set; }

        // The URL of the image's picture.
        public string Picture { get; set; }
    }
}

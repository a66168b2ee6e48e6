namespace Ixvalin.ComponentModel
{
    // A recognised target image as the server knows it (cloud recognition, bookmarks, comments).
    public class RecoImage
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}

namespace Ixvalin.ComponentModel
{
    // An album of a recognised image: its title, owner, icon URL and the image it belongs to.
    public class RecoAlbum
    {
        public string Name { get; set; }

        public string Icon { get; set; }

        public RecoImage Image { get; set; }

        public User User { get; set; }
    }
}

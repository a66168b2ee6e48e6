using Newtonsoft.Json.Linq;

namespace Ixvalin.ComponentModel
{
    // An album of a recognised image: its title, owner, icon URL, the image it belongs to and the scene it shows
    // on the target (a scene description for Graphical.SceneFactory).
    public class RecoAlbum
    {
        public string Name { get; set; }

        public string Icon { get; set; }

        public RecoImage Image { get; set; }

        public User User { get; set; }

        /// <summary>
        /// Kept as a raw JToken, so deserialising the album does not depend on the scene's shape.
        /// </summary>
        public JToken Scene { get; set; }
    }
}

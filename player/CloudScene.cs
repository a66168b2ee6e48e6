using Vuforia;

namespace Ixvalin.Player
{
    // vuforia_cloud: the ARCamera and the CloudReco view with its view model. The host's cloud database: the targets
    // that the TargetFinder stand-in recognises when in view, named as the server stand-in's images (poster, postcard,
    // cover, flyer), and one that the server does not know (stranger).
    public static partial class VuforiaScene
    {
        private const string Cloud = "[" + ARCamera + @",
  { ""name"": ""CloudReco"", ""components"": [ ""Ixvalin.ComponentModel.View.CloudReco"" ] }
]";

        public static void AddCloudTargets()
        {
            foreach (string id in new[] { "poster", "postcard", "cover", "flyer", "stranger" })
            {
                VuforiaHost.AddCloudTarget(id, id, "{\"demo\":true}");
            }
        }
    }
}

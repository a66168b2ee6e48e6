namespace Ixvalin.Player
{
    // The vuforia_* scenes the app loads by mode: each holds its ARCamera (VuforiaBehaviour) first, whose Awake makes
    // it VuforiaBehaviour.Instance before the recognition view model's Awake uses it, then its mode's recognition view
    // and view model. A mode adds its description (a const in its own part of this class) and a case below; a mode
    // without one is registered empty.
    public static partial class VuforiaScene
    {
        private const string ARCamera = @"
  { ""name"": ""ARCamera"", ""components"": [ ""Vuforia.VuforiaBehaviour"" ] }";

        // Local mode: the dataset's image targets A and B, each with its trackable view model and an empty content child.
        private const string Local = "[" + ARCamera + @",
  { ""name"": ""LocalReco"", ""components"": [ ""Ixvalin.ComponentModel.View.LocalReco"" ] },
  { ""name"": ""ImageTarget A"", ""components"": [ { ""type"": ""Vuforia.ImageTargetBehaviour"", ""fields"": { ""_trackableName"": ""A"" } },
    ""Ixvalin.ComponentModel.LocalTrackableViewModel"" ], ""children"": [ { ""name"": ""Content"" } ] },
  { ""name"": ""ImageTarget B"", ""components"": [ { ""type"": ""Vuforia.ImageTargetBehaviour"", ""fields"": { ""_trackableName"": ""B"" } },
    ""Ixvalin.ComponentModel.LocalTrackableViewModel"" ], ""children"": [ { ""name"": ""Content"" } ] }
]";

        public static string Description(string scene)
        {
            switch (scene)
            {
                case "vuforia_local": return Local;
                case "vuforia_cloud": return Cloud;
                default: return "[]";
            }
        }
    }
}

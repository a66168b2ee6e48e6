using System;
using UnityEngine;

namespace Ixvalin.Player
{
    // Remote mode's screens on the main scene's Canvas: the album list (its view model loads the catalogue and the
    // vuforia_remote scene once the mode is Remote) and the opened album's images, which starts hidden.
    public static class RemoteScreens
    {
        // Under the Canvas, before the WebBrowser, Mask, Popup and Toast that draw over them.
        public const string Canvas = @",
    { ""name"": ""RemoteAlbumList"", ""components"": [ ""Ixvalin.ComponentModel.View.RemoteAlbumList"" ], ""children"": [
      { ""name"": ""List"", ""components"": [ ""UnityEngine.UI.VerticalLayoutGroup"" ] }
    ] },
    { ""name"": ""RemoteAlbumItem"", ""components"": [ ""Ixvalin.ComponentModel.View.RemoteAlbumItem"" ], ""children"": [
      { ""name"": ""List"", ""components"": [ ""UnityEngine.UI.VerticalLayoutGroup"" ] }
    ] }";

        // At the end of ShellScreens.Link.
        public static void Link(Func<string, Transform> at)
        {
            at("RemoteAlbumItem").GetComponent<CanvasGroup>().alpha = 0f;
        }
    }

    public static partial class VuforiaScene
    {
        // Remote mode: RemoteReco with its view model; the image targets come from the downloaded albums' datasets.
        private const string Remote = "[" + ARCamera + @",
  { ""name"": ""RemoteReco"", ""components"": [ ""Ixvalin.ComponentModel.View.RemoteReco"" ] }
]";
    }
}

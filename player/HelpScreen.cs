using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ixvalin.Player
{
    // The first-launch help over the main scene's Canvas: SteupShowHelp shows HelpPanel unless "LaunchShowHelp" is 0
    // and keeps the choice of its toggle; UIHelpHandler on the panel pages through Pages by swipe and closes after the last.
    public static class HelpScreen
    {
        // Last under the Canvas, over the other screens.
        public const string Canvas = @",
    { ""name"": ""Help"", ""components"": [ { ""type"": ""SteupShowHelp"", ""fields"": { ""HelpPanel"": ""Canvas/Help/HelpPanel"", ""toggle"": ""Canvas/Help/HelpPanel/Toggle"" } } ], ""children"": [
      { ""name"": ""HelpPanel"", ""components"": [ { ""type"": ""UIHelpHandler"", ""fields"": { ""root"": ""Canvas/Help/HelpPanel/Pages"" } } ], ""children"": [
        { ""name"": ""Pages"", ""components"": [ ""RectTransform"" ], ""children"": [
          { ""name"": ""Page1"", ""components"": [ ""RectTransform"" ] },
          { ""name"": ""Page2"", ""components"": [ ""RectTransform"" ] },
          { ""name"": ""Page3"", ""components"": [ ""RectTransform"" ] }
        ] },
        { ""name"": ""Toggle"", ""components"": [ ""UnityEngine.UI.Toggle"" ] }
      ] }
    ] }";

        // What the scene file would wire: the toggle's onValueChanged calls SetToggle.
        public static void Link()
        {
            Transform canvas = Array.Find(SceneManager.GetSceneByName(MainScene.Name).GetRootGameObjects(), go => go.name == "Canvas").transform;
            var help = canvas.Find("Help").GetComponent<SteupShowHelp>();
            help.toggle.onValueChanged.AddListener(help.SetToggle);
        }
    }
}

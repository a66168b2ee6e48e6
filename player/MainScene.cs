using System.Collections.Generic;
using System.Reflection;
using Ixvalin.ComponentModel.Configuration;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ixvalin.Player
{
    // What the app's scenes would hold, and the configuration a run overrides; used by Program and the tests.
    public static class MainScene
    {
        public const string Name = "main";

        // The scenes the code loads by name (RootViewModel, RemoteAlbumListViewModel); their content comes with
        // the recognition issues.
        public static readonly string[] VuforiaScenes = { "vuforia_local", "vuforia_cloud", "vuforia_remote" };

        // A Canvas holding Root and its RootViewModel; the loader adds what they require and the placeholders
        // for their serialized fields (Root's background, dock and splash).
        private const string Description = @"[
  { ""name"": ""Canvas"", ""components"": [ ""Canvas"", ""Ixvalin.Diagnostics.DebugConsole"" ], ""children"": [
    { ""name"": ""Root"", ""components"": [ ""Ixvalin.ComponentModel.View.Root"" ] }" + ShellScreens.Canvas + HelpScreen.Canvas + @"
  ] }" + ShellScreens.Roots + @"
]";

        // Unity's start: the first scene loads, then every behaviour hears OnApplicationPause(false) after Awake.
        public static void Start()
        {
            EngineHost.Start(() => { SceneManager.LoadScene(Name); ShellScreens.Link(); HelpScreen.Link(); });
            EngineHost.Pause(false);
        }

        public static void Register()
        {
            EngineHost.AddScene(Name, Description);
            foreach (string scene in VuforiaScenes)
            {
                EngineHost.AddScene(scene, VuforiaScene.Description(scene));
            }
            VuforiaScene.AddCloudTargets();
        }

        // Replaces keys of Resources/Config/default.config (dotted paths) in the parsed configuration that
        // ConfigurationManager hands to every [Configurable] field, as a developer.overwrite file would.
        public static void Configure(IDictionary<string, object> values)
        {
            JToken config = JToken.Parse(Resources.Load<TextAsset>("Config/default.config").text);
            foreach (KeyValuePair<string, object> value in values)
            {
                config.SelectToken(value.Key, true).Replace(JToken.FromObject(value.Value));
            }
            typeof(ConfigurationManager).GetProperty("Default", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, config);
        }
    }
}

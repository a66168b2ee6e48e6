using System;
using System.Linq;
using System.Reflection;
using Ixvalin.ComponentModel.View;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Ixvalin.Player
{
    // The app shell's screens in the main scene, and what the scene file would set on them beyond the loader's
    // placeholders: the links between screens, the slideshow's pages and dots, and the panels that start hidden.
    public static class ShellScreens
    {
        // Under the Canvas, after Root: later siblings draw over earlier ones. "Tracking" is the scanning HUD.
        public const string Canvas = @"," + TrackingScreens.Canvas + @",
    { ""name"": ""Background"", ""components"": [ ""Ixvalin.ComponentModel.View.Background"" ] },
" + TrackedScreens.Canvas + CommentScreens.Canvas + @"
    { ""name"": ""Home"", ""components"": [ ""Ixvalin.ComponentModel.View.Home"" ], ""children"": [
      { ""name"": ""SlideShow"", ""components"": [ ""Ixvalin.ComponentModel.View.SlideShow"" ], ""children"": [
        { ""name"": ""Page1"", ""components"": [ ""RectTransform"" ] },
        { ""name"": ""Page2"", ""components"": [ ""RectTransform"" ] },
        { ""name"": ""Page3"", ""components"": [ ""RectTransform"" ] },
        { ""name"": ""Dot1"", ""components"": [ ""UnityEngine.UI.Toggle"" ] },
        { ""name"": ""Dot2"", ""components"": [ ""UnityEngine.UI.Toggle"" ] },
        { ""name"": ""Dot3"", ""components"": [ ""UnityEngine.UI.Toggle"" ] },
        { ""name"": ""Caption"", ""components"": [ ""UnityEngine.UI.Text"", ""IxbeNix.Tween.Components.TweenScale"" ] }
      ] }
    ] },
    { ""name"": ""Dock"", ""components"": [ ""Ixvalin.ComponentModel.View.Dock"" ] },
    { ""name"": ""Content"", ""components"": [ ""Ixvalin.ComponentModel.View.Content"" ], ""children"": [
      { ""name"": ""Options"", ""components"": [ ""Ixvalin.ComponentModel.View.Options"" ] },
      { ""name"": ""Settings"", ""components"": [ ""Ixvalin.ComponentModel.View.Settings"" ] },
      { ""name"": ""About"", ""components"": [ ""Ixvalin.ComponentModel.View.About"" ] },
      { ""name"": ""OverlayMenu"", ""components"": [ ""Ixvalin.ComponentModel.View.OverlayMenu"" ] }" + AccountScreens.Content + BookmarkScreens.Content + @"
    ] }" + RemoteScreens.Canvas + @",
    { ""name"": ""WebBrowser"", ""components"": [ ""Ixvalin.ComponentModel.View.WebBrowser"" ] },
    { ""name"": ""Mask"", ""components"": [ ""Ixvalin.ComponentModel.View.Mask"" ], ""children"": [
      { ""name"": ""Spinner"", ""components"": [ ""IxbeNix.Tween.Components.TweenRotation"" ] }
    ] },
    { ""name"": ""Popup"", ""components"": [ ""Ixvalin.ComponentModel.View.Popup"" ] },
    { ""name"": ""FullScreenPlayer"", ""components"": [ ""Ixvalin.ComponentModel.View.FullScreenPlayer"" ] },
    { ""name"": ""Toast"", ""components"": [ ""Ixvalin.ComponentModel.View.Toast"" ] }";

        // Beside the Canvas: the camera that Background renders and blurs.
        public const string Roots = @",
  { ""name"": ""Main Camera"", ""tag"": ""MainCamera"", ""components"": [ ""Camera"" ] }";

        // After the main scene is built and awake, before any Start.
        public static void Link()
        {
            Transform canvas = Array.Find(SceneManager.GetSceneByName(MainScene.Name).GetRootGameObjects(), go => go.name == "Canvas").transform;
            Func<string, Transform> at = canvas.Find;
            Set(at("Home"), "_slideShow", at("Home/SlideShow").GetComponent<SlideShow>());
            Set(at("Home"), "_content", at("Content").GetComponent<Content>());
            Set(at("Content"), "_dock", at("Dock").GetComponent<Dock>());
            Set(at("Content/Settings"), "_content", at("Content").GetComponent<Content>());
            Set(at("Content/About"), "_options", at("Content/Options").GetComponent<Options>());
            Transform slides = at("Home/SlideShow");
            Set(slides, "_images", new[] { "Page1", "Page2", "Page3" }.Select(n => (RectTransform)slides.Find(n)).ToArray());
            Set(slides, "_toggles", new[] { "Dot1", "Dot2", "Dot3" }.Select(n => slides.Find(n).GetComponent<Toggle>()).ToArray());
            at("Content").GetComponent<Content>().Hide(); // slides out: its alpha stays
            foreach (string hidden in new[] { "Content/Settings", "Content/About", "Content/OverlayMenu", "WebBrowser", "Mask", "Popup", "FullScreenPlayer", "Toast" })
            {
                at(hidden).GetComponent<CanvasGroup>().alpha = 0f;
            }
            AccountScreens.Link(at);
            BookmarkScreens.Link(at);
            TrackingScreens.Link(at);
            TrackedScreens.Link(at);
            RemoteScreens.Link(at);
            CommentScreens.Link(at);
        }

        // Points a serialized field of the screen at an object of the scene, in place of the loader's placeholder.
        internal static void Set(Transform screen, string field, object value)
        {
            View view = screen.GetComponent<View>();
            FieldInfo info = view.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
            if (info.GetValue(view) is Component placeholder && placeholder.name == field)
            {
                Object.DestroyImmediate(placeholder.gameObject);
            }
            info.SetValue(view, value);
        }
    }
}

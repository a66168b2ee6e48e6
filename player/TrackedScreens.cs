using System;
using Ixvalin.ComponentModel.View;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.Player
{
    // The screens over a tracked target on the main scene's Canvas, and what the scene file would set on them
    // beyond the loader's placeholders: the HUD's toggles wired to its methods, both screens hidden at first.
    public static class TrackedScreens
    {
        // Under the Canvas, after Background: the HUD (its album list in a layout group) and the capture result.
        public const string Canvas = @"    { ""name"": ""TargetTracked"", ""components"": [ ""Ixvalin.ComponentModel.View.TargetTracked"" ], ""children"": [
      { ""name"": ""Albums"", ""components"": [ ""UnityEngine.UI.VerticalLayoutGroup"" ] }
    ] },";

        // In ShellScreens.Link.
        public static void Link(Func<string, Transform> at)
        {
            var hud = at("TargetTracked").GetComponent<TargetTracked>();
            Field<Toggle>(hud, "_recodingToggle").onValueChanged.AddPersistentListener(on => hud.ToggleRecordScreen());
            Field<Toggle>(hud, "_bookmarkToggle").onValueChanged.AddPersistentListener(hud.BookmarkTarget);
            hud.GetComponent<CanvasGroup>().alpha = 0f;
        }

        private static T Field<T>(object view, string name)
        {
            return (T)view.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
        }
    }
}

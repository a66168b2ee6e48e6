using System;
using Ixvalin.ComponentModel.View;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.Player
{
    // The scanning HUD on the main scene's Tracking object (TargetTracking with TrackingViewModel), and what the
    // scene file would set on it: its header and the header's Stop and Switch-camera buttons calling the view.
    public static class TrackingScreens
    {
        // Under the Canvas, after Root.
        public const string Canvas = @"
    { ""name"": ""Tracking"", ""components"": [ ""Ixvalin.ComponentModel.View.TargetTracking"" ], ""children"": [
      { ""name"": ""Header"", ""components"": [ ""RectTransform"" ], ""children"": [
        { ""name"": ""Stop"", ""components"": [ ""UnityEngine.UI.Button"" ] },
        { ""name"": ""SwitchCamera"", ""components"": [ ""UnityEngine.UI.Button"" ] }
      ] }
    ] }";

        // In ShellScreens.Link; the HUD starts hidden.
        public static void Link(Func<string, Transform> at)
        {
            var tracking = at("Tracking").GetComponent<TargetTracking>();
            ShellScreens.Set(at("Tracking"), "_header", (RectTransform)at("Tracking/Header"));
            at("Tracking/Header/Stop").GetComponent<Button>().onClick.AddListener(tracking.StopTrack);
            at("Tracking/Header/SwitchCamera").GetComponent<Button>().onClick.AddListener(tracking.SwitchCamera);
            at("Tracking").GetComponent<CanvasGroup>().alpha = 0f;
        }
    }
}

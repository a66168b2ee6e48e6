/*
 * Describes, as JSON for the main Canvas, the HUD shown over a tracked target and the capture
 * result screen, then wires both once the scene is built. The fragment ends in a comma because
 * ShellScreens.Canvas places the comment sheet's entries right after it. ShellScreens.Link calls
 * Link with a lookup relative to the Canvas. Link uses ShellScreens.Set to swap each view's
 * placeholder fields for the built bars and toggles, attaches buttons and toggles to the views'
 * methods, and zeroes both screens' CanvasGroup alpha.
 */
using System;
using Ixvalin.ComponentModel.View;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.Player
{
    // The screens over a tracked target on the main scene's Canvas, and what the scene file would set on them
    // beyond the loader's placeholders: their bars, the buttons and toggles calling the views, both hidden at first.
    public static class TrackedScreens
    {
        // Under the Canvas, after Background: the HUD (its album list in a layout group) and the capture result.
        public const string Canvas = @"    { ""name"": ""TargetTracked"", ""components"": [ ""Ixvalin.ComponentModel.View.TargetTracked"" ], ""children"": [
      { ""name"": ""Header"", ""components"": [ ""RectTransform"" ], ""children"": [
        { ""name"": ""Close"", ""components"": [ ""UnityEngine.UI.Button"" ] },
        { ""name"": ""Bookmark"", ""components"": [ ""UnityEngine.UI.Toggle"" ] }
      ] },
      { ""name"": ""ResetMenu"", ""components"": [ ""RectTransform"" ], ""children"": [
        { ""name"": ""Reset"", ""components"": [ ""UnityEngine.UI.Button"" ] }
      ] },
      { ""name"": ""Footer"", ""components"": [ ""RectTransform"" ], ""children"": [
        { ""name"": ""Capture"", ""components"": [ ""UnityEngine.UI.Button"" ] },
        { ""name"": ""Record"", ""components"": [ ""UnityEngine.UI.Toggle"" ] }
      ] },
      { ""name"": ""Albums"", ""components"": [ ""UnityEngine.UI.VerticalLayoutGroup"" ] }
    ] },
    { ""name"": ""Capture"", ""components"": [ ""Ixvalin.ComponentModel.View.Capture"" ], ""children"": [
      { ""name"": ""Footer"", ""components"": [ ""RectTransform"" ], ""children"": [
        { ""name"": ""Save"", ""components"": [ ""UnityEngine.UI.Button"" ] },
        { ""name"": ""Weibo"", ""components"": [ ""UnityEngine.UI.Button"" ] },
        { ""name"": ""WeChatTimeline"", ""components"": [ ""UnityEngine.UI.Button"" ] },
        { ""name"": ""WeChatSession"", ""components"": [ ""UnityEngine.UI.Button"" ] },
        { ""name"": ""Discard"", ""components"": [ ""UnityEngine.UI.Button"" ] }
      ] }
    ] },";

        // In ShellScreens.Link.
        public static void Link(Func<string, Transform> at)
        {
            // Set is handed the HUD's transform because it looks up the View component on whatever
            // transform it receives.
            var hud = at("TargetTracked").GetComponent<TargetTracked>();
            // Each bar's field name is its child's name with a lowered first letter and an
            // underscore, so ResetMenu becomes _resetMenu and Header becomes _header. The cast
            // holds because each bar is declared with a RectTransform component.
            foreach (string bar in new[] { "Header", "ResetMenu", "Footer" })
            {
                ShellScreens.Set(hud.transform, "_" + char.ToLower(bar[0]) + bar.Substring(1), (RectTransform)at("TargetTracked/" + bar));
            }
            ShellScreens.Set(hud.transform, "_bookmarkToggle", at("TargetTracked/Header/Bookmark").GetComponent<Toggle>());
            ShellScreens.Set(hud.transform, "_recordingToggle", at("TargetTracked/Footer/Record").GetComponent<Toggle>());
            // Bookmark passes its new value to BookmarkTarget, while Record ignores its value so
            // that every change, on or off, calls ToggleRecordScreen.
            at("TargetTracked/Header/Bookmark").GetComponent<Toggle>().onValueChanged.AddPersistentListener(hud.BookmarkTarget);
            at("TargetTracked/Footer/Record").GetComponent<Toggle>().onValueChanged.AddPersistentListener(on => hud.ToggleRecordScreen());
            Press(at, "TargetTracked/Header/Close", hud.CloseTarget);
            Press(at, "TargetTracked/ResetMenu/Reset", hud.ResetTarget);
            Press(at, "TargetTracked/Footer/Capture", hud.CaptureScreen);
            // Zero alpha makes the HUD invisible but leaves its GameObject active.
            hud.GetComponent<CanvasGroup>().alpha = 0f;

            var capture = at("Capture").GetComponent<Capture>();
            // Capture has a single bar, and it is linked the same way as the HUD's bars.
            ShellScreens.Set(capture.transform, "_footer", (RectTransform)at("Capture/Footer"));
            Press(at, "Capture/Footer/Save", capture.SaveScreenshotOrRecording);
            Press(at, "Capture/Footer/Weibo", capture.ShareToWeibo);
            Press(at, "Capture/Footer/WeChatTimeline", capture.ShareToWeChatTimeline);
            Press(at, "Capture/Footer/WeChatSession", capture.ShareToWeChatSession);
            Press(at, "Capture/Footer/Discard", capture.Discard);
            capture.GetComponent<CanvasGroup>().alpha = 0f;
        }

        /// <summary>
        /// Press adds call to the Button on the named path. An unknown path makes at return null,
        /// which throws when GetComponent is called on it.
        /// </summary>
        private static void Press(Func<string, Transform> at, string button, UnityEngine.Events.UnityAction call)
        {
            at(button).GetComponent<Button>().onClick.AddListener(call);
        }
    }
}

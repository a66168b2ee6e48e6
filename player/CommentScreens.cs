using System;
using System.Linq;
using Ixvalin.ComponentModel.View;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvalin.Player
{
    // The comment sheet of the recognised target on the main scene's Canvas (Comments with CommentsViewModel; its rows
    // are Views/Comment), and what the scene file would set on it: the cover with its aspect fitter, the list, the
    // input field, the Submit and Close buttons, the button that opens it in the tracked HUD's
    // thumb menu (shown in Cloud mode, whose recognised image the comments are on); the sheet starts hidden.
    public static class CommentScreens
    {
        // Under the Canvas, after TargetTracked.
        public const string Canvas = @"
    { ""name"": ""Comments"", ""components"": [ ""Ixvalin.ComponentModel.View.Comments"" ], ""children"": [
      { ""name"": ""Cover"", ""components"": [ ""UnityEngine.UI.RawImage"", ""UnityEngine.UI.AspectRatioFitter"" ] },
      { ""name"": ""List"", ""components"": [ ""UnityEngine.UI.VerticalLayoutGroup"" ] },
      { ""name"": ""Input"", ""components"": [ ""UnityEngine.UI.InputField"" ] },
      { ""name"": ""Submit"", ""components"": [ ""UnityEngine.UI.Button"" ] },
      { ""name"": ""Close"", ""components"": [ ""UnityEngine.UI.Button"" ] }
    ] },";

        // In ShellScreens.Link.
        public static void Link(Func<string, Transform> at)
        {
            var comments = at("Comments").GetComponent<Comments>();
            ShellScreens.Set(at("Comments"), "_image", at("Comments/Cover").GetComponent<RawImage>());
            ShellScreens.Set(at("Comments"), "_input", at("Comments/Input").GetComponent<InputField>());
            at("Comments/Submit").GetComponent<Button>().onClick.AddListener(comments.Submit);
            at("Comments/Close").GetComponent<Button>().onClick.AddListener(comments.Close);
            var open = new GameObject("Comments", typeof(RectTransform), typeof(Button));
            open.transform.SetParent(at("TargetTracked/_thumbMenu"), false);
            open.GetComponent<Button>().onClick.AddListener(comments.Open);
            comments.GetComponent<CanvasGroup>().alpha = 0f;
        }

        // For the end of a run: the count, the cover's size and the rows top down.
        public static string State()
        {
            Transform sheet = GameObject.Find("Canvas").transform.Find("Comments");
            Texture cover = sheet.Find("Cover").GetComponent<RawImage>().texture;
            return "comments " + sheet.Find("_count").GetComponent<Text>().text + ", cover " + (cover ? cover.width + "x" + cover.height : "-") + ": "
                + string.Join(" | ", sheet.Find("List").GetComponentsInChildren<Comment>().Select(row => row.transform.Find("_text").GetComponent<Text>().text
                    + " (" + row.transform.Find("_date").GetComponent<Text>().text + ")"));
        }
    }
}

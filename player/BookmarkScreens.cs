using System;
using Ixvalin.ComponentModel.View;
using UnityEngine;

namespace Ixvalin.Player
{
    // The bookmark list in the side menu's Content, and what the scene file would set on it beyond the loader's
    // placeholders: its link to Content, no prefab of its own (it loads Views/Bookmark), and that it starts hidden.
    public static class BookmarkScreens
    {
        // Under Content; the rows go into List.
        public const string Content = @",
      { ""name"": ""BookmarkList"", ""components"": [ ""Ixvalin.ComponentModel.View.BookmarkList"" ], ""children"": [
        { ""name"": ""List"", ""components"": [ ""UnityEngine.UI.VerticalLayoutGroup"" ] }
      ] }";

        // At the end of ShellScreens.Link.
        public static void Link(Func<string, Transform> at)
        {
            Transform list = at("Content/BookmarkList");
            ShellScreens.Set(list, "_content", at("Content").GetComponent<Content>());
            ShellScreens.Set(list, "_prefab", null);
            list.GetComponent<CanvasGroup>().alpha = 0f;
        }
    }
}

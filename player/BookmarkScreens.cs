using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.View;
using UnityEngine;
using UnityEngine.UI;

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
    
        // The host's --sign-in NAME:PASSWORD: once the app has loaded, the user types into SignIn and presses its button.
        public static void SignIn(string account)
        {
            var root = UnityEngine.Object.FindObjectOfType<RootViewModel>(); // a view would stop it when shown or hidden
            // Splits at the first colon only, so the password may hold colons; an account without
            // a colon fails when the password is read.
            root.StartCoroutine(TypeWhenLoaded(root, account.Split(':', 2)));
        }

        private static IEnumerator TypeWhenLoaded(RootViewModel root, string[] account)
        {
            // Checked once per frame; if the app never reaches Loaded, the coroutine keeps running
            // on RootViewModel.
            while (root.ApplicationState != ApplicationState.Loaded)
            {
                yield return null;
            }
            var view = UnityEngine.Object.FindObjectOfType<SignIn>();
            Field<InputField>(view, "_account").text = account[0];
            Field<InputField>(view, "_password").text = account[1];
            view.SendSignIn();
        }

        // At the end of a run: the last toast's text, and each row of the list with its name, date and thumbnail size.
        public static string State()
        {
            var list = UnityEngine.Object.FindObjectOfType<BookmarkList>();
            // Rows are listed in the child order of List; a row whose thumbnail texture is unset
            // or destroyed gets no size part.
            return "last toast: " + UnityEngine.Object.FindObjectOfType<ToastViewModel>().Content + "; bookmarks: " + string.Join(", ", Field<LayoutGroup>(list, "_list").transform.Cast<Transform>().Select(row =>
            {
                var view = row.GetComponent<ComponentModel.View.Bookmark>();
                var thumb = Field<RawImage>(view, "_thumbImage").texture;
                return Field<Text>(view, "_title").text + " " + Field<Text>(view, "_datetime").text
                    + (thumb ? " (thumbnail " + thumb.width + "x" + thumb.height + ")" : "");
            }));
        }

        /// <summary>
        /// Reads a non-public instance field by name; a renamed field leaves GetField null and the
        /// call throws.
        /// </summary>
        private static T Field<T>(object view, string name)
        {
            return (T)view.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }
    }
}

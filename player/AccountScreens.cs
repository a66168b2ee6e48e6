using System;
using Ixvalin.ComponentModel.View;
using UnityEngine;

namespace Ixvalin.Player
{
    // The account screens in the side menu's Content, and what the scene file would set on them beyond the
    // loader's placeholders: their links to Content and to the account panels, all of which start hidden.
    public static class AccountScreens
    {
        private static readonly string[] Panels = { "AccountInfo", "SignIn", "SignUp", "ResetPassword", "SignUpComplete", "ResetPasswordComplete" };

        // Under Content.
        public const string Content = @",
      { ""name"": ""Account"", ""components"": [ ""Ixvalin.ComponentModel.View.Account"" ], ""children"": [
        { ""name"": ""AccountInfo"", ""components"": [ ""Ixvalin.ComponentModel.View.AccountInfo"" ] },
        { ""name"": ""SignIn"", ""components"": [ ""Ixvalin.ComponentModel.View.SignIn"" ] },
        { ""name"": ""SignUp"", ""components"": [ ""Ixvalin.ComponentModel.View.SignUp"" ] },
        { ""name"": ""ResetPassword"", ""components"": [ ""Ixvalin.ComponentModel.View.ResetPassword"" ] },
        { ""name"": ""SignUpComplete"", ""components"": [ ""Ixvalin.ComponentModel.View.SignUpComplete"" ] },
        { ""name"": ""ResetPasswordComplete"", ""components"": [ ""Ixvalin.ComponentModel.View.ResetPasswordComplete"" ] }
      ] }";

        // At the end of ShellScreens.Link.
        public static void Link(Func<string, Transform> at)
        {
            var content = at("Content").GetComponent<Content>();
            ShellScreens.Set(at("Content/Account"), "_content", content);
            ShellScreens.Set(at("Content/Account/SignIn"), "_content", content);
            at("Content/Account").GetComponent<CanvasGroup>().alpha = 0f;
            foreach (string panel in Panels)
            {
                Transform view = at("Content/Account/" + panel);
                ShellScreens.Set(at("Content/Account"), "_" + char.ToLower(panel[0]) + panel.Substring(1), view.GetComponent<View>());
                view.GetComponent<CanvasGroup>().alpha = 0f;
            }
        }
    }
}

/*
 * Drives the account views in the running player. Each test opens the account panel through Open,
 * fills input fields by their private field names through Type, and calls the view's send method.
 * It then waits with RunUntil for a toast text or a view's visibility. Toast reads the Text in the
 * Toast view's private _text field, so the checks compare the exact strings shown. The scene, the
 * views found in it and the .user file under the persistent data path are shared across the steps
 * of a test.
 */
using System.IO;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.Observable;
using Ixvalin.ComponentModel.View;
using Ixvalin.Tests.Start;
using TouchScript;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using AccountView = Ixvalin.ComponentModel.View.Account;

namespace Ixvalin.Tests.Account
{
    // The account screens in the player's main scene against the server stand-in: typing sets the input fields,
    // a button is the public method it would call.
    public class AccountTests : StartTest
    {
        /// <summary>
        /// Its SignOutComplete callback sets SignedOut, which the sign-out test checks to see that
        /// the event was raised.
        /// </summary>
        public class Heard : ViewModel
        {
            public bool SignedOut;

            [EventCallback(ApplicationEvent.SignOutComplete)]
            private void OnSignOut() { SignedOut = true; }
        }

        /// <summary>
        /// The sign-in test expects this file to exist after signing in, and the sign-out test
        /// expects it gone.
        /// </summary>
        private static string UserFile => Path.Combine(Application.persistentDataPath, ".user");

        private static string Toast => Field<Text>(View<Toast>(), "_text").text;

        /// <summary>
        /// The first object of type T in the scene, or null when there is none, so each view is
        /// assumed to exist once.
        /// </summary>
        private static T View<T>() where T : Component => Object.FindObjectOfType<T>();

        // The player's start until Loaded, then the account panel opened (as the side menu's button would).
        private AccountView Open()
        {
            var root = Play();
            RunUntil(() => root.Context.ApplicationState == ApplicationState.Loaded);
            var account = View<AccountView>();
            account.Show();
            return account;
        }

        /// <summary>
        /// The arguments must come in pairs: a field name, then its text. For example ("_email",
        /// "a@b") sets one InputField.
        /// </summary>
        private static void Type(Component view, params string[] fieldThenText)
        {
            for (int i = 0; i < fieldThenText.Length; i += 2)
            {
                Field<InputField>(view, fieldThenText[i]).text = fieldThenText[i + 1];
            }
        }

        private static void SignIn(string name, string password)
        {
            Type(View<SignIn>(), "_account", name, "_password", password);
            View<SignIn>().SendSignIn();
        }

        private static void SignUp(string name, string email, string password, string repeat)
        {
            Type(View<SignUp>(), "_userName", name, "_email", email, "_password", password, "_confirmPassword", repeat);
            View<SignUp>().SendSignUp();
        }

        [Fact]
        public void SignInFailsOnWrongPasswordSignsInKeepsTheUserAndChecksTheNameLocally()
        {
            var account = Open();
            var info = View<AccountInfo>();
            Assert.True(View<SignIn>().IsVisible);

            SignIn("demo", "wrong");
            RunUntil(() => Toast == "Username and password do not match");

            // The mask is hidden again before the asserts run, so any PropertyChanged that finds
            // it visible during the sign-in request sets masked for good.
            var mask = View<Mask>().Context;
            bool masked = false;
            ((INotifyPropertyChanged)mask).PropertyChanged += (s, e) => masked |= mask.IsVisible;
            SignIn("demo", "demo1234");
            RunUntil(() => account.Context.CurrentUser != null);
            EngineHost.RunFrames(2);
            Assert.True(masked);
            Assert.False(mask.IsVisible);
            Assert.False(View<SignIn>().IsVisible);
            Assert.True(info.IsVisible);
            Assert.Equal("demo", Field<Text>(info, "_userName").text);
            Assert.Equal("demo@example.com", Field<Text>(info, "_email").text);
            Assert.True(File.Exists(UserFile));

            // Resets the host on the same data folder and clears static state, so the next Open
            // starts like a new launch that still has the .user file.
            EngineHost.Reset(DataFolder);
            ClearStatics();
            Open();
            // The name can only reappear from what was stored before the reset, since no sign-in
            // happens after it.
            RunUntil(() => Field<Text>(View<AccountInfo>(), "_userName").text == "demo");
            Assert.True(View<AccountInfo>().IsVisible);

            Server.Stop(); // a request would now fail as "Request failed"
            // The server is stopped, so seeing "Invalid username" rather than the failed-request
            // toast shows that the empty name is rejected before any request.
            SignIn("", "demo1234");
            RunUntil(() => Toast == "Invalid username");
        }

        [Fact]
        public void SignUpChecksTheRepeatAndTheNameThenCompletesAndTheNewAccountSignsIn()
        {
            var account = Open();

            // Each case waits for its own toast before the next: first a mismatched repeat, then a
            // name the server already holds, then a valid sign-up.
            SignUp("bob", "bob@example.com", "secret", "secreT");
            RunUntil(() => Toast == "Incorrect password repeat");
            SignUp("demo", "bob@example.com", "secret", "secret");
            RunUntil(() => Toast == "User name has been regiesterd");
            SignUp("bob", "bob@example.com", "secret", "secret");
            RunUntil(() => View<SignUpComplete>().IsVisible);
            Assert.Equal("Successfully signed up", Toast);

            // The new account signs in at once, and its mail matches the typed address.
            SignIn("bob", "secret");
            RunUntil(() => account.Context.CurrentUser != null);
            Assert.Equal("bob@example.com", account.Context.CurrentUser.Mail);
        }

        [Fact]
        public void ResetPasswordChecksTheAddressThenTheServerThenCompletes()
        {
            Open();
            var reset = View<ResetPassword>();

            // The first address has no "@", the second is well formed but unknown to the server,
            // and only the third reaches the completion view.
            Type(reset, "_email", "demo.example.com");
            reset.SendResetPassword();
            RunUntil(() => Toast == "Invalid e-mail address");
            Type(reset, "_email", "nobody@example.com");
            reset.SendResetPassword();
            RunUntil(() => Toast == "E-mail address is not registered");
            Type(reset, "_email", "demo@example.com");
            reset.SendResetPassword();
            RunUntil(() => View<ResetPasswordComplete>().IsVisible);
        }

        [Fact]
        public void SignOutForgetsTheUserAndSlidesSignInBack()
        {
            var account = Open();
            // Added before signing in so that it is in the scene when sign-out raises the event.
            var heard = Add<Heard>();
            SignIn("demo", "demo1234");
            RunUntil(() => View<AccountInfo>().IsVisible);

            View<AccountInfo>().SignOut();
            EngineHost.RunFrames(2);

            Assert.True(heard.SignedOut);
            Assert.Null(account.Context.CurrentUser);
            Assert.False(File.Exists(UserFile));
            Assert.True(View<SignIn>().IsVisible);
            Assert.False(View<AccountInfo>().IsVisible);
        }

        [Fact]
        public void RightSwipeAtTheEdgeOfTheAccountPanelClosesTheSideMenu()
        {
            var account = Open();
            var content = View<Content>();
            // The content is shown and given 30 frames, and is asserted visible, so the later
            // false comes from the swipe.
            content.Show();
            EngineHost.RunFrames(30);
            Assert.True(content.IsVisible);

            // A 0.05 s swipe on the panel's GestureArea child, from x 20 near the left edge to x
            // 600 at y 900, moving 580 units to the right.
            TouchManager.Swipe(account.transform.Find("GestureArea").gameObject, new Vector2(20, 900), new Vector2(600, 900), 0.05f);
            EngineHost.RunFrames(30);

            Assert.False(content.IsVisible);
        }
    }
}

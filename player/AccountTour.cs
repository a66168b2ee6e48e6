using System;
using System.IO;
using Ixvalin.ComponentModel.View;
using UnityEngine;
using UnityEngine.UI;
using AccountView = Ixvalin.ComponentModel.View.Account;

namespace Ixvalin.Player
{
    // `--tour`, after the shell's part: the account jobs (typing sets the input fields, a button is the call it
    // would make), printing what the account screens then show. The user it leaves signed in is kept in `.user`
    // of the player's data folder, so the next run starts signed in; "bob" signs up only on a fresh server.
    public static class AccountTour
    {
        private static readonly Tuple<int, Action>[] Steps =
        {
            ShellTour.Step(850, () => { View<AccountView>().Show(); Show("the account panel opens"); }),
            ShellTour.Step(851, () => SignIn("", "demo1234")),
            ShellTour.Step(880, () => { Show("sign in with an empty name"); SignIn("demo", "wrong"); }),
            ShellTour.Step(910, () => { Show("sign in with a wrong password"); SignIn("demo", "demo1234"); }),
            ShellTour.Step(911, () => Show("sign in with the right password, a frame on")),
            ShellTour.Step(940, () => { Show("sign in with the right password"); View<AccountInfo>().SignOut(); }),
            ShellTour.Step(970, () => { Show("sign out"); SignUp("bob", "bob@example.com", "secret", "secreT"); }),
            ShellTour.Step(1000, () => { Show("sign up with a repeat that differs"); SignUp("demo", "bob@example.com", "secret", "secret"); }),
            ShellTour.Step(1030, () => { Show("sign up with a name already registered"); SignUp("bob", "bob@example.com", "secret", "secret"); }),
            ShellTour.Step(1060, () => { Show("sign up as bob"); SignIn("bob", "secret"); }),
            ShellTour.Step(1090, () => { Show("sign in as bob"); ResetPassword("demo.example.com"); }),
            ShellTour.Step(1120, () => { Show("reset password of a malformed address"); ResetPassword("nobody@example.com"); }),
            ShellTour.Step(1150, () => { Show("reset password of an unregistered address"); ResetPassword("demo@example.com"); }),
            ShellTour.Step(1180, () => { Show("reset password of demo@example.com"); View<Content>().Show(); }),
            ShellTour.Step(1210, () => { Show("the side menu opens"); ShellTour.Swipe(View<AccountView>(), 20, 600); }),
            ShellTour.Step(1240, () => Show("right flick at the edge of the account panel")),
        };

        public static void Run(int frame)
        {
            Array.ForEach(Array.FindAll(Steps, step => step.Item1 == frame), step => step.Item2());
        }

        private static T View<T>() where T : Component
        {
            return ShellTour.View<T>();
        }

        private static void Type(Component view, string field, string text)
        {
            ShellTour.Field<InputField>(view, field).text = text;
        }

        private static void SignIn(string name, string password)
        {
            Type(View<SignIn>(), "_account", name);
            Type(View<SignIn>(), "_password", password);
            View<SignIn>().SendSignIn();
        }

        private static void SignUp(string name, string email, string password, string repeat)
        {
            Type(View<SignUp>(), "_userName", name);
            Type(View<SignUp>(), "_email", email);
            Type(View<SignUp>(), "_password", password);
            Type(View<SignUp>(), "_confirmPassword", repeat);
            View<SignUp>().SendSignUp();
        }

        private static void ResetPassword(string email)
        {
            Type(View<ResetPassword>(), "_email", email);
            View<ResetPassword>().SendResetPassword();
        }

        private static void Show(string after)
        {
            var info = View<AccountInfo>();
            Console.WriteLine("tour: after " + after + ":");
            Console.WriteLine("  Toast " + ShellTour.Visible(View<Toast>()) + " \"" + ShellTour.Field<Text>(View<Toast>(), "_text").text
                + "\"; Mask " + (View<Mask>().Context.IsVisible ? "on" : "off") + "; CurrentUser " + (info.Context.SignedIn ? info.Context.CurrentUser.Name : "none")
                + "; .user " + (File.Exists(Path.Combine(Application.persistentDataPath, ".user")) ? "written" : "absent"));
            Console.WriteLine("  Content " + ShellTour.Visible(View<Content>()) + ", Account " + ShellTour.Visible(View<AccountView>())
                + ": SignIn " + ShellTour.Visible(View<SignIn>()) + ", AccountInfo " + ShellTour.Visible(info) + " \""
                + ShellTour.Field<Text>(info, "_userName").text + "\" \"" + ShellTour.Field<Text>(info, "_email").text + "\", SignUpComplete "
                + ShellTour.Visible(View<SignUpComplete>()) + ", ResetPasswordComplete " + ShellTour.Visible(View<ResetPasswordComplete>()));
        }
    }
}

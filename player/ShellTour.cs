using System;
using System.Reflection;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Diagnostics;
using TouchScript;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Response = Ixvalin.ComponentModel.Messages.Response;

namespace Ixvalin.Player
{
    // `--tour`: the user's part of the shell screens' jobs at fixed frames of a run (events the app would raise,
    // taps, flicks, the calls a Button would make), printing what the screens then show.
    public static class ShellTour
    {
        private static readonly Tuple<int, Action>[] Steps =
        {
            Step(90, () => Show("start-up")),
            Step(100, () => Raise(ApplicationEvent.ApplicationErrorRaised, new ErrorContext(ApplicationError.SignInFailed, (int)Response.SignIn.States.InvalidPassword))),
            Step(110, () => Show("SignInFailed(InvalidPassword)")),
            Step(180, () => Show("1.3 s later")),
            Step(190, () => Raise(ApplicationEvent.ApplicationErrorRaised, new ErrorContext(ApplicationError.RequestImageFailed, (int)Response.GetRecoImage.States.Overdraft))),
            Step(200, () => Show("RequestImageFailed(Overdraft)")),
            Step(201, () => { Field<Button>(View<Popup>(), "_confirmButton").onClick.Invoke(); Show("Popup button"); }),
            Step(210, () => { Raise(ApplicationEvent.UpdateDataBegin); Raise(ApplicationEvent.UpdateDataProgressChanged, 0.45f); }),
            Step(220, () => Show("UpdateDataBegin, progress 0.45")),
            Step(221, () => Raise(ApplicationEvent.UpdateDataComplete)),
            Step(240, () => Show("UpdateDataComplete")),
            Step(250, () => View<SlideShow>().SlideLeft()),
            Step(275, () => Show("SlideLeft")),
            Step(276, () => View<SlideShow>().SlideRight()),
            Step(300, () => Show("SlideRight")),
            Step(360, () => Show("1 s later")),
            Step(370, () => View<Home>().OpenDiscovery()),
            Step(400, () => Show("OpenDiscovery")),
            Step(401, () => View<WebBrowser>().Open(View<WebBrowser>().Context.Url.Replace("discovery", "news"))),
            Step(430, () => { Show("Open news.html"); View<WebBrowser>().Backward(); }),
            Step(460, () => { Show("Backward"); View<WebBrowser>().Forward(); }),
            Step(490, () => { Show("Forward"); View<WebBrowser>().Reload(); }),
            Step(520, () => { Show("Reload"); View<WebBrowser>().CloseWebBrowser(); }),
            Step(530, () => { Show("Close"); View<Home>().OpenDiscovery(); }),
            Step(560, () => { Show("OpenDiscovery again"); View<WebBrowser>().GetComponent<UniWebView>().RequestClose(); }),
            Step(570, () => Show("should-close")),
            Step(580, () => Swipe(View<Content>(), 1000, 400)),
            Step(600, () => { Download(Field<string>(View<Home>(), "_url")); View<Settings>().Show(); }),
            Step(605, () => { Show("flick left, a cached download, Settings"); View<Settings>().Context.ClearCache(); }),
            Step(610, () => { Show("ClearCache"); View<Options>().Hide(); View<About>().Show(); }),
            Step(640, () => { Show("About"); View<About>().Back(); }),
            Step(670, () => { Show("Back"); Swipe(View<Settings>(), 20, 600); }),
            Step(700, () => Show("right flick at the edge of Settings")),
            Step(710, () => { Debug.Log("tour"); Debug.Log("tour"); EngineHost.SetTouches(TouchPhase.Ended, TouchPhase.Ended, TouchPhase.Ended); }),
            Step(711, () => { EngineHost.SetTouches(); Show("three touches end"); }),
            Step(720, () => Swipe(View<Home>(), 540, 540)),
            Step(760, () => { Show("tap on Home"); View<Home>().SendCommand(ApplicationCommand.StopTracking); }),
            Step(800, () => Show("StopTracking")),
        };

        public static void Run(int frame)
        {
            foreach (Tuple<int, Action> step in Steps)
            {
                if (step.Item1 == frame)
                {
                    step.Item2();
                }
            }
        }

        internal static Tuple<int, Action> Step(int frame, Action action)
        {
            return Tuple.Create(frame, action);
        }

        internal static T View<T>() where T : Component
        {
            return Object.FindObjectOfType<T>();
        }

        internal static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            return default(T);
        }

        private static void Raise(ApplicationEvent e, object data = null)
        {
            View<RootViewModel>().QueueEvent(e, data);
        }

        internal static void Swipe(Component view, float fromX, float toX)
        {
            TouchManager.Swipe(view.transform.Find("GestureArea").gameObject, new Vector2(fromX, 900), new Vector2(toX, 900), 0.05f);
        }

        // What the app's cached downloads (covers, scenes) leave in the cache: here the discovery page.
        private static void Download(string url)
        {
            using (var www = new Networking.Policy.WWW(url, true))
            {
                while (www.keepWaiting)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
        }

        private static void Show(string after)
        {
            Camera camera = Camera.main;
            var blur = camera.GetComponent<Graphical.Effects.BlurOptimized>();
            var browser = View<WebBrowser>();
            var web = browser.GetComponent<UniWebView>();
            var slides = Field<RectTransform[]>(View<SlideShow>(), "_images");
            Transform console = View<DebugConsole>().transform.Find("--DebugConsole--");
            Console.WriteLine("tour: after " + after + ":");
            Console.WriteLine("  Toast " + Visible(View<Toast>()) + " \"" + Field<Text>(View<Toast>(), "_text").text + "\"; Popup "
                + Visible(View<Popup>()) + " \"" + Field<Text>(View<Popup>(), "_confirmTitle").text + "\"; Mask " + Visible(View<Mask>())
                + " \"" + Field<Text>(View<Mask>(), "_title").text + "\"");
            Console.WriteLine("  VuforiaState " + View<HomeViewModel>().VuforiaState + "; Home " + Visible(View<Home>()) + ", page at x=50: "
                + (Array.FindIndex(slides, p => Mathf.Round(p.localPosition.x) == 50) + 1) + "; Background " + Visible(View<Background>())
                + ", camera renders to " + (camera.targetTexture ? "the background texture" : "the screen") + ", blur "
                + (blur && blur.enabled ? blur.blurSize.ToString("0.0") : "off"));
            Console.WriteLine("  WebBrowser " + Visible(browser) + ", Url " + (browser.Context.Url ?? "null") + ", page "
                + (web ? web.LoadedUrl + " (back " + Field<Button>(browser, "_backward").interactable + ", forward "
                + Field<Button>(browser, "_forward").interactable + ")" : "none"));
            Console.WriteLine("  Content " + Visible(View<Content>()) + ", Dock " + Visible(View<Dock>()) + ", Settings "
                + Visible(View<Settings>()) + " \"" + Field<Text>(View<Settings>(), "_cacheText").text + "\", Options "
                + Visible(View<Options>()) + ", About " + Visible(View<About>()) + " \"" + Field<Text>(View<About>(), "_text").text.Replace(Environment.NewLine, "\\n") + "\"");
            Console.WriteLine("  DebugConsole " + (console ? (console.gameObject.activeSelf ? "shown: " : "hidden: ")
                + console.GetComponentInChildren<Text>(true).text.Replace(Environment.NewLine, " | ") : "off"));
        }

        internal static string Visible(UIView view)
        {
            return view.IsVisible ? "shown" : "hidden";
        }
    }
}

/*
 * Reads the command line into configuration overrides, camera names, frame and time limits and a
 * sign-in. It then sets up the engine folders, registers the scenes, applies the overrides, starts
 * the main scene and signs in. After that it steps fixed 1/60 s frames, paced to the wall clock,
 * and runs due host actions after each frame. At the end it prints a report and quits the engine
 * if the app has not already quit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ixvalin.Player
{
    // The host's part of a run: engine folders, the main scene, then frames until the app quits or a limit.
    public static class Program
    {
        private const string Usage = "usage: player [--mode Local|Cloud|Remote] [--server URL] [--no-camera] [--cameras A,B] [--at S ACTION] [--frames N] [--seconds S] [--set key=value] [--sign-in NAME:PASSWORD]";

        public static int Main(string[] args)
        {
            var config = new Dictionary<string, object>();
            string[] cameras = null;
            int frames = -1;
            double seconds = -1;
            string signIn = null;
            for (int i = 0; i < args.Length; i++)
            {
                // Options that take a value consume it with i++. A missing or rejected value falls
                // through to the default case, which prints usage and exits with code 2.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--mode" when value != null: config["vuforia.mode"] = value; i++; break;
                    case "--server" when value != null: config["server.host"] = value; i++; break;
                    // An empty list means no cameras; leaving cameras null keeps the engine's own
                    // list.
                    case "--no-camera": cameras = new string[0]; break;
                    case "--cameras" when value != null: cameras = value.Split(','); i++; break;
                    case "--at" when i + 2 < args.Length && HostActions.Add(value, args[i + 2]): i += 2; break;
                    // "--set a.b=x=y" gives the key "a.b" and the string value "x=y".
                    case "--set" when value != null && value.Contains('='): config[value.Split('=')[0]] = value.Substring(value.IndexOf('=') + 1); i++; break;
                    case "--sign-in" when value != null && value.Contains(':'): signIn = value; i++; break;
                    // The default of -1 means no frame limit, because the frame count starts at 1
                    // and only rises.
                    case "--frames" when int.TryParse(value, out frames): i++; break;
                    case "--seconds" when double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds): i++; break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }

            EngineHost.Reset(Path.Combine(AppContext.BaseDirectory, "data"));
            EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (cameras != null)
            {
                EngineHost.Cameras = cameras;
            }
            MainScene.Register();
            // The default configuration is loaded and replaced only when something was overridden.
            if (config.Count > 0)
            {
                MainScene.Configure(config);
            }
            MainScene.Start();
            if (signIn != null)
            {
                BookmarkScreens.SignIn(signIn);
            }

            const float frameTime = 1f / 60f;
            var clock = Stopwatch.StartNew();
            int frame = 0;
            while (!EngineHost.QuitRequested && frame != frames && (seconds < 0 || clock.Elapsed.TotalSeconds < seconds))
            {
                EngineHost.Frame(frameTime);
                frame++;
                // Actions get simulated time, frame times 1/60 s, rather than the wall clock, so
                // they land on the same frame however slowly frames run.
                HostActions.Run(frame * frameTime);
                // At frame 60 the target is about 1000 ms; with 990 ms elapsed it sleeps 10 ms.
                // When frames run behind, there is no sleep.
                int wait = (int)(frame * frameTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }

            // The main scene is always listed, followed by whichever Vuforia scenes are loaded.
            var loaded = new List<string> { MainScene.Name };
            loaded.AddRange(Array.FindAll(MainScene.VuforiaScenes, s => SceneManager.GetSceneByName(s).isLoaded));
            Console.WriteLine("player: " + frame + " frames, " + clock.Elapsed.TotalSeconds.ToString("0.0", CultureInfo.InvariantCulture)
                + " s; " + HostActions.State() + "; scenes loaded: " + string.Join(", ", loaded) + "; active: " + SceneManager.GetActiveScene().name);
            Console.WriteLine("player: " + BookmarkScreens.State());
            Console.WriteLine("player: " + CommentScreens.State());
            if (!EngineHost.QuitRequested)
            {
                EngineHost.Quit();
            }
            return 0;
        }
    }
}

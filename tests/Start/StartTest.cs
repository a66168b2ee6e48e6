using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.ComponentModel.View;
using Ixvalin.Player;
using Ixvalin.Server;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests.Start
{
    // Base of the start tests: the server stand-in on a free loopback port, the app's static state as in a
    // fresh process, and the main scene started as the player starts it.
    public abstract class StartTest : EngineTest
    {
        /// <summary>
        /// Each test instance has its own server, stopped in Dispose.
        /// </summary>
        protected readonly BackendServer Server = new BackendServer();

        protected StartTest()
        {
            // Runs before anything starts, so no statics survive from an earlier test.
            ClearStatics();
            // Port 0 lets the system choose a free port.
            Server.Start(0);
        }

        // The app's static state as in a fresh process.
        protected static void ClearStatics()
        {
            foreach (Type type in new[] { typeof(ApplicationViewModel), typeof(VuforiaViewModel), typeof(TargetViewModel) })
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    // Value-type fields are set to their zero value through Activator, reference
                    // fields to null.
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            // Clears the static event table, so handlers from earlier tests are never called.
            object events = typeof(EventDispatcher).GetField("Events", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            events.GetType().GetMethod("Clear").Invoke(events, null);
            Vuforia.VuforiaHost.Reset();
            Everyplay.Reset();
        }

        public override void Dispose()
        {
            Server.Stop();
            base.Dispose();
            // Dropped last, so the next Play builds its configuration again.
            typeof(ConfigurationManager).GetField("_default", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // The player's start with these configuration values over the default ones; server.host is the stand-in.
        protected Root Play(params (string Key, object Value)[] config)
        {
            // server.host is set first, so a config entry can override it.
            var values = new Dictionary<string, object> { { "server.host", Server.BaseUrl } };
            foreach (var value in config)
            {
                // The indexer overwrites, so with a repeated key the later value wins.
                values[value.Key] = value.Value;
            }
            MainScene.Register();
            MainScene.Configure(values);
            MainScene.Start();
            return UnityEngine.Object.FindObjectOfType<Root>();
        }

        // Runs frames (a millisecond apart in real time, for the HTTP answer) until the condition holds.
        protected static void RunUntil(Func<bool> condition)
        {
            Assert.True(EngineHost.RunUntil(() => { Thread.Sleep(1); return condition(); }, 5000));
        }

        // Until Root has faded its splash out (its coroutines stopped and restarted on the way).
        protected static void RunStartUp(Root root)
        {
            // The splash stops blocking raycasts once its fade-out has ended.
            RunUntil(() => !Field<CanvasGroup>(root, "_splash").blocksRaycasts);
        }

        // What the scene wired into a serialized field of the view (the loader's placeholder).
        protected static T Field<T>(object view, string name)
        {
            return (T)view.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        }
    }
}

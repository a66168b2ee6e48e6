using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixvalin.Tests
{
    // Base of the tests that run the app's code on the engine stand-in: a fresh data folder, the
    // engine started as the player starts it, and the log kept for assertions.
    public abstract class EngineTest : IDisposable, ILogHandler
    {
        /// <summary>
        /// A new GUID per test instance, so no two tests share files.
        /// </summary>
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "ixvalin-tests", Guid.NewGuid().ToString("N"));
        protected readonly List<string> Log = new List<string>();

        protected EngineTest()
        {
            EngineHost.Reset(DataFolder);
            EngineHost.Start();
            // Routes the engine's log into Log so tests can assert on logged exceptions.
            Debug.unityLogger.logHandler = this;
        }

        public virtual void Dispose()
        {
            EngineHost.Reset(DataFolder);
            // A folder that cannot be deleted is left behind rather than failing the test.
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }

        void ILogHandler.LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
        {
            Log.Add(logType + ": " + string.Format(format, args));
        }

        void ILogHandler.LogException(Exception exception, UnityEngine.Object context)
        {
            Log.Add("Exception: " + exception.Message);
        }

        protected static T Add<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}

// Stand-in for UnityEngine (not Unity's code). EngineHost exists only in this stand-in - Unity has no such
// class: the host program and the tests drive the engine through it (reset, start-up, frames, pause, quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static string s_dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
        private static bool s_inFrame;

        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Defaults to LinuxPlayer whatever the host system; Unity's Application.platform reports
        /// the platform the player runs on.
        /// </summary>
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Unity derives persistentDataPath and temporaryCachePath from the platform and product
        /// settings; here each is a named subfolder of the data folder, created when read.
        /// </summary>
        internal static string DataDirectory(string name)
        {
            string path = Path.Combine(s_dataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        // Destroys every object (OnDisable/OnDestroy) and clears all engine state; data lives under dataFolder.
        public static void Reset(string dataFolder)
        {
            Lifecycle.DestroyAll();
            Scheduler.Clear();
            Time.Reset();
            PlayerPrefs.ResetCache();
            Resources.ClearCache();
            Debug.ResetLogHandler();
            ResetDevices();
            QuitRequested = false;
            Platform = RuntimePlatform.LinuxPlayer;
            s_inFrame = false;
            s_dataFolder = Path.GetFullPath(dataFolder);
            DataDirectory("persistent");
            DataDirectory("cache");
        }

        // [RuntimeInitializeOnLoadMethod] BeforeSceneLoad methods, then the first scene, then AfterSceneLoad ones.
        public static void Start(Action loadFirstScene = null)
        {
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            loadFirstScene?.Invoke();
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>
        /// Runs no FixedUpdate, physics or rendering, which Unity's player loop would also step
        /// through each frame.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            if (s_inFrame)
            {
                throw new InvalidOperationException("EngineHost.Frame cannot be called from inside a frame.");
            }
            s_inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                RunStarts();
                foreach (Component c in Lifecycle.Components.ToArray())
                {
                    if (!Runs(c))
                    {
                        continue;
                    }
                    if (!c._started)
                    {
                        CallStart(c);
                        if (!Runs(c))
                        {
                            continue;
                        }
                    }
                    Lifecycle.Send(c, "Update");
                }
                Scheduler.ResumeAfterUpdate();
                Scheduler.RunInvokes();
                foreach (Component c in Lifecycle.Components.ToArray())
                {
                    if (c._started && Runs(c))
                    {
                        Lifecycle.Send(c, "LateUpdate");
                    }
                }
                RunOnGUI();
                Scheduler.ResumeEndOfFrame();
                Lifecycle.ProcessDestroyQueue();
                Lifecycle.Compact();
                Scheduler.Compact();
            }
            finally
            {
                s_inFrame = false;
            }
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(deltaTime);
            }
        }

        // Runs frames until condition holds (checked before each frame); false if it still fails after maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame(deltaTime);
            }
            return condition();
        }

        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        // OnApplicationQuit to every behaviour, PlayerPrefs saved, then every object destroyed as the app ends.
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            QuitRequested = true;
            Lifecycle.DestroyAll();
            Scheduler.Clear();
        }

        private static void Broadcast(string message, object argument)
        {
            foreach (Component c in Lifecycle.Components.ToArray())
            {
                if (!c._destroyed && c._awoken && c._gameObject.activeInHierarchy)
                {
                    Lifecycle.Send(c, message, argument);
                }
            }
        }

        private static bool Runs(Component c)
        {
            return !c._destroyed && c._awoken && c.IsEnabledForMessages && c._gameObject.activeInHierarchy;
        }

        // Start of enabled behaviours on active objects, also of those that other Start calls create.
        private static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (Component c in Lifecycle.Components.ToArray())
                {
                    if (!c._started && Runs(c))
                    {
                        any = true;
                        CallStart(c);
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        private static void CallStart(Component c)
        {
            c._started = true;
            if (Lifecycle.Send(c, "Start") is IEnumerator routine && c is MonoBehaviour behaviour && behaviour._gameObject.activeInHierarchy)
            {
                behaviour.StartCoroutine(routine);
            }
        }

        private static void RunInitializers(RuntimeInitializeLoadType when)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var methods = new List<MethodInfo>();
            foreach (Type type in ScriptTypes())
            {
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>(false);
                    if (attribute != null && attribute.loadType == when && method.GetParameters().Length == 0 && !method.ContainsGenericParameters)
                    {
                        methods.Add(method);
                    }
                }
            }
            foreach (MethodInfo method in methods)
            {
                try
                {
                    method.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        // Every type of the script assemblies.
        internal static IEnumerable<Type> ScriptTypes()
        {
            foreach (Assembly assembly in ScriptAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type type in types)
                {
                    yield return type;
                }
            }
        }

        // Loaded assemblies that reference the engine, and the assemblies they reference that do too.
        private static List<Assembly> ScriptAssemblies()
        {
            string engine = typeof(Object).Assembly.GetName().Name;
            var result = new List<Assembly>();
            var seen = new HashSet<string>();
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (pending.Count > 0)
            {
                Assembly assembly = pending.Dequeue();
                if (assembly.IsDynamic || !seen.Add(assembly.FullName))
                {
                    continue;
                }
                AssemblyName[] references = assembly.GetReferencedAssemblies();
                if (!Array.Exists(references, r => r.Name == engine))
                {
                    continue;
                }
                result.Add(assembly);
                foreach (AssemblyName reference in references)
                {
                    if (seen.Contains(reference.FullName))
                    {
                        continue;
                    }
                    try
                    {
                        pending.Enqueue(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                        // An assembly that cannot be loaded holds no scripts to run.
                    }
                }
            }
            return result;
        }
    }
}

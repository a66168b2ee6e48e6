// Stand-in for UnityEngine (not Unity's code): Application paths, platform and Quit (state kept by EngineHost).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { return EngineHost.DataDirectory("persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return EngineHost.DataDirectory("cache"); }
        }

        /// <summary>
        /// Fixed values; Unity reports the real Editor and Play-mode state.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get { return EngineHost.Platform; }
        }

        /// <summary>
        /// Only sets a flag; Unity quits the player.
        /// </summary>
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }
    }
}

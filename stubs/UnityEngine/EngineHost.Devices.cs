// Stand-in for UnityEngine (not Unity's code): the host's side of scenes, cameras, screen and Android calls;
// EngineHost.Reset restores these defaults.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Names of the webcams WebCamTexture.devices lists; one camera unless the host says otherwise.
        public static string[] Cameras { get; set; } = { "Camera" };

        // Every AndroidJavaObject/AndroidJavaClass construction and call, in order.
        public static List<string> AndroidCalls { get; } = new List<string>();

        public static int ScreenWidth { get; private set; } = 1080;

        public static int ScreenHeight { get; private set; } = 1920;

        public static void SetScreen(int width, int height)
        {
            ScreenWidth = width;
            ScreenHeight = height;
        }

        // Registers a scene that SceneManager loads by name: a JSON scene description (see SceneDescription).
        public static void AddScene(string name, string description)
        {
            SceneManager.s_descriptions[name] = description;
        }

        private static void ResetDevices()
        {
            Cameras = new[] { "Camera" };
            AndroidCalls.Clear();
            SetScreen(1080, 1920);
            SetTouches();
            s_click = null;
            SceneManager.Reset();
        }
    }
}

// Stand-in for UnityEngine (not Unity's code): Screen size, set by the host (EngineHost.SetScreen).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return EngineHost.ScreenWidth; }
        }

        public static int height
        {
            get { return EngineHost.ScreenHeight; }
        }
    }
}

// Stand-in-only (no Vuforia counterpart): what the camera sees, said by the host or a test. An image target whose
// name is in view goes TRACKED on the next frame while the object tracker runs, and NOT_FOUND once out of view.
using System.Collections.Generic;

namespace Vuforia
{
    public static partial class VuforiaHost
    {
        private static readonly HashSet<string> s_inView = new HashSet<string>();

        public static void InView(string name)
        {
            s_inView.Add(name);
        }

        public static void OutOfView(string name)
        {
            s_inView.Remove(name);
        }

        public static bool IsInView(string name)
        {
            return s_inView.Contains(name);
        }

        // Vuforia as in a fresh process: nothing in view, no tracker, the camera not initialised.
        public static void Reset()
        {
            s_inView.Clear();
            TrackerManager.Instance.Reset();
            CameraDevice.Reset();
            ResetCloud();
        }
    }
}

// Stand-in for UnityEngine (not Unity's code): Input's touches - the host or a test sets them (EngineHost.SetTouches)
// for the frames it runs next.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] s_touches = new Touch[0];

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }
    }

    public static partial class EngineHost
    {
        // Stand-in only: the fingers on the screen, one phase each; none after EngineHost.Reset.
        public static void SetTouches(params TouchPhase[] phases)
        {
            Input.s_touches = System.Array.ConvertAll(phases, p => new Touch { phase = p });
        }
    }
}

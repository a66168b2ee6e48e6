// Stand-in for TouchScript's TouchManager (not TouchScript's code). Touches come from the host or a test:
// TouchManager.Swipe puts a finger down on an object, moves it and lifts it; that object's gestures react.
using UnityEngine;
using TouchScript.Gestures;

namespace TouchScript
{
    public sealed class TouchManager : MonoBehaviour
    {
        // Stand-in only: a finger down at screen point `from`, moved to `to` in `seconds`, then lifted.
        public static void Swipe(GameObject target, Vector2 from, Vector2 to, float seconds)
        {
            foreach (Gesture gesture in target.GetComponents<Gesture>())
            {
                if (gesture.isActiveAndEnabled)
                {
                    gesture.Touched(from, to, seconds);
                }
            }
        }
    }
}

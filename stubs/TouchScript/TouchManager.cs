// Stand-in for TouchScript's TouchManager (not TouchScript's code). Touches come from the host or a test:
// TouchManager.Swipe puts a finger down on an object, moves it and lifts it; that object's gestures react.
using System.Linq;
using UnityEngine;
using TouchScript.Gestures;

namespace TouchScript
{
    public sealed partial class TouchManager : MonoBehaviour
    {
        // Stand-in only: a finger down at screen point `from`, moved to `to` in `seconds`, then lifted.
        public static void Swipe(GameObject target, Vector2 from, Vector2 to, float seconds)
        {
            // The finger goes down (PressGesture) before it moves and lifts (the others).
            foreach (Gesture gesture in target.GetComponents<Gesture>().OrderBy(g => g is PressGesture ? 0 : 1))
            {
                if (gesture.isActiveAndEnabled)
                {
                    gesture.Touched(from, to, seconds);
                }
            }
        }
    }
}

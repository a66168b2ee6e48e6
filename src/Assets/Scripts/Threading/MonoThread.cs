/*
 * Mirrors Unity's pause and quit callbacks into static volatile flags that any thread can poll. A
 * hidden object carrying this component is created before the first scene loads and survives scene
 * changes.
 */
using UnityEngine;

namespace Ixvalin.Threading
{
    // Lets worker threads see whether the application is paused or quitting.
    public sealed class MonoThread : MonoBehaviour
    {
        private static volatile bool _isPaused;
        private static volatile bool _isDead;

        public static bool IsPaused
        {
            get { return _isPaused; }
        }

        public static bool IsDead
        {
            get { return _isDead; }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            var go = new GameObject("MonoThread") { hideFlags = HideFlags.HideAndDontSave };
            DontDestroyOnLoad(go);
            go.AddComponent<MonoThread>();
        }

        private void Awake()
        {
            // Statics can keep values from an earlier play session when domain reload is off, so
            // both flags start cleared.
            _isPaused = false;
            _isDead = false;
        }

        private void OnApplicationPause(bool paused)
        {
            _isPaused = paused;
        }

        private void OnApplicationQuit()
        {
            _isDead = true;
        }
    }
}

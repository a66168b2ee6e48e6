/*
 * Forwards the start, update and end callbacks of another component's tween to UnityEvents set in
 * the inspector, each receiving the tween's Inversed flag.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Event Listener")]
    public sealed class TweenEventListener : MonoBehaviour
    {
        [Serializable]
        public class Event : UnityEvent<bool>
        {
            public bool enabled;
        }

        [SerializeField]
        private TweenComponent _tween;

        [SerializeField]
        private Event _start;

        [SerializeField]
        private Event _update;

        [SerializeField]
        private Event _end;

        private void Awake()
        {
            // Reading Tweenable here builds it if needed, and the hooks attach to that instance,
            // so a later Rebuild on the source component leaves these events unhooked. Only
            // Tweener results are hooked.
            if (_tween && _tween.Tweenable is Tweener tweener)
            {
                // An event is hooked only when it is enabled and has inspector-assigned listeners;
                // listeners added from code do not count toward GetPersistentEventCount.
                if (_start.enabled && _start.GetPersistentEventCount() > 0)
                {
                    tweener.AddStart(tweenable => _start.Invoke(tweenable.Inversed));
                }

                if (_update.enabled && _update.GetPersistentEventCount() > 0)
                {
                    // The interpolated value is discarded, so listeners only learn the direction.
                    tweener.AddUpdate((tweenable, value) => _update.Invoke(tweenable.Inversed));
                }

                if (_end.enabled && _end.GetPersistentEventCount() > 0)
                {
                    tweener.AddEnd(tweenable => _end.Invoke(tweenable.Inversed));
                }
            }
        }
    }
}

/*
 * Runs the tween as a coroutine that can start itself from Awake, OnEnable or Start according to
 * autoTween. Each call to Tween stops any run in progress and starts a new one. A run waits delay
 * seconds, then hands a per-frame callback to Tweener.Run with duration and easeType.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Ixvalin.Tween.UI
{
    // base of the UITween* components: a run calls OnBeginTween, then OnUpdateTween with the eased percent every
    // frame over the duration (0 -> 1, or 1 -> 0 when backward), then OnEndTween
    [Obsolete]
    public abstract class TweenBase : MonoBehaviour
    {
        public enum State
        {
            Forward,
            Backward
        }

        [SerializeField]
        protected float duration = 1;
        [SerializeField]
        protected float delay;
        [SerializeField]
        protected EasingCurve.EaseType easeType;
        [SerializeField]
        protected AutoTween autoTween;
        [SerializeField]
        protected bool backward;

        /// <summary>
        /// Kept so that a new Tween can stop the run in progress.
        /// </summary>
        private Coroutine _coroutine;

        protected State state { get; private set; }

        /// <summary>
        /// Tween does nothing while false, because Unity will not start coroutines on an inactive
        /// object.
        /// </summary>
        protected virtual bool IsValid => isActiveAndEnabled;

        protected virtual void Reset()
        {
        }

        protected virtual void Awake()
        {
            if (autoTween == AutoTween.Awake)
                Tween();
        }

        protected virtual void OnEnable()
        {
            if (autoTween == AutoTween.OnEnable)
                Tween();
        }

        protected virtual void Start()
        {
            if (autoTween == AutoTween.Start)
                Tween();
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnBeginTween()
        {
        }

        protected abstract void OnUpdateTween(float percent);

        protected virtual void OnEndTween()
        {
        }

        // starts a run (a running one starts over); nothing happens while the component is not valid
        public void Tween()
        {
            if (!IsValid)
                return;
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = StartCoroutine(TweenCoroutine());
        }

        private IEnumerator TweenCoroutine()
        {
            // backward is read once per run, so changing it mid-run only affects the next Tween.
            state = backward ? State.Backward : State.Forward;
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            OnBeginTween();
            // Backward flips the eased value, so 0.25 becomes 0.75 and OnUpdateTween runs from 1
            // down to 0.
            yield return Tweener.Run(value => OnUpdateTween(state == State.Backward ? 1 - value : value), duration, easeType);
            // Cleared before OnEndTween, so a Tween called from that callback does not stop this
            // finished coroutine.
            _coroutine = null;
            OnEndTween();
        }
    }
}

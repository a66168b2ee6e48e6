/*
 * Provides the shared MonoBehaviour base that plays a Tweenable as a Unity coroutine, plus a
 * variant with easing fields. Subclasses supply Build, IsValid, Reset and Target. The base lazily
 * builds and caches the Tweenable, starts it automatically in Awake, OnEnable or Start according
 * to auto, and stops it in OnDisable. Playback steps the Tweenable as an IEnumerator each frame
 * and honours the paused flag. SingleInstance chooses between one reusable run and independent
 * overlapping runs.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components
{
    public abstract class TweenComponent : MonoBehaviour
    {
        [CanBeNull]
        public abstract Object Target { get; }

        [SerializeField]
        protected float duration;
        [SerializeField]
        protected float delay;
        [SerializeField]
        protected LoopType loop;
        [SerializeField]
        protected AutoTween auto;
        [SerializeField]
        protected bool ignoreTimeScale;
        [SerializeField]
        protected bool inversed;
        [HideInInspector]
        [SerializeField]
        protected bool paused;
        [HideInInspector]
        [SerializeField]
        protected bool running;

        private Coroutine _coroutine;

        private Tweenable _tweenable;

        protected abstract bool IsValid { get; }

        /// <summary>
        /// Built on first read and then cached. Rebuild replaces it, and in multi-instance mode
        /// each started run clears it so the next run gets a fresh one.
        /// </summary>
        public Tweenable Tweenable => _tweenable ?? (_tweenable = Build());

        public virtual bool SingleInstance => true;

        protected abstract void Reset();

        protected virtual void Awake()
        {
            if (auto == AutoTween.Awake)
            {
                Tween();
            }
        }

        protected virtual void OnEnable()
        {
            if (auto == AutoTween.OnEnable)
            {
                Tween();
            }
        }

        protected virtual void OnDisable()
        {
            Stop();
        }

        protected virtual void Start()
        {
            if (auto == AutoTween.Start)
            {
                Tween();
            }
        }

        /// <summary>
        /// Captures the current Tweenable as an enumerator first, so a later Rebuild does not
        /// affect a run in progress.
        /// </summary>
        protected IEnumerator TweenCoroutine()
        {
            IEnumerator tweenable = Tweenable;
            // In multi-instance mode the cache is dropped so the next Tween call builds a separate
            // Tweenable and several runs can overlap.
            if (!SingleInstance)
            {
                _tweenable = null;
            }

            running = true;

            while (true)
            {
                // While paused, the coroutine idles one frame at a time without advancing, so a
                // later Tween resumes from the same point.
                if (paused)
                {
                    yield return null;
                }
                else if (tweenable.MoveNext())
                {
                    // Passing Current through lets Unity honour whatever yield instruction the
                    // Tweenable produces.
                    yield return tweenable.Current;
                }
                else
                {
                    // A finished single run is rewound and its handle cleared, which lets the next
                    // Tween start again from the beginning.
                    if (SingleInstance)
                    {
                        tweenable.Reset();
                        _coroutine = null;
                    }

                    break;
                }
            }

            running = false;
        }

        /// <summary>
        /// Throws when the configuration is invalid or the component is inactive, since Unity
        /// cannot start coroutines on inactive objects. Clearing paused also makes this the resume
        /// call: in single-instance mode with a run already present, it only unpauses.
        /// </summary>
        public void Tween()
        {
            if (!IsValid)
            {
                throw new InvalidOperationException();
            }

            if (!enabled || !gameObject.activeInHierarchy)
            {
                throw new InvalidOperationException("Component is not active");
            }

            paused = false;

            if (!SingleInstance)
            {
                StartCoroutine(TweenCoroutine());
            }
            else if (_coroutine == null)
            {
                _coroutine = StartCoroutine(TweenCoroutine());
            }
        }

        /// <summary>
        /// In multi-instance mode this stops every coroutine on this behaviour. In single-instance
        /// mode it stops the tracked run and rewinds the Tweenable. The paused flag is left as it
        /// is until the next Tween clears it.
        /// </summary>
        public void Stop()
        {
            if (!SingleInstance)
            {
                StopAllCoroutines();
            }
            else if (_coroutine != null)
            {
                StopCoroutine(_coroutine);

                if (SingleInstance)
                {
                    Tweenable.Reset();
                }
                else
                {
                    _tweenable = null;
                }
            }

            _coroutine = null;

            running = false;
        }

        public void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Allowed only in single-instance mode while nothing is playing. The first call plays as
        /// configured; later calls flip the direction and play again. The new direction is copied
        /// into inversed so a Rebuild keeps it. Example: after a forward run ends, Toggle sets
        /// Inversed to true and plays backwards. If the Tweenable is initialised but is not a
        /// Tweener, the call does nothing.
        /// </summary>
        public void Toggle()
        {
            if (!SingleInstance)
            {
                throw new InvalidOperationException();
            }

            if (_coroutine != null)
            {
                throw new InvalidOperationException("Tweening is not stopped yet");
            }

            if (!IsValid)
            {
                throw new InvalidOperationException();
            }

            if (!Tweenable.IsInitialized)
            {
                Tween();
            }
            else if (Tweenable is Tweener tweener)
            {
                tweener.SetInversed(!Tweenable.Inversed);
                inversed = Tweenable.Inversed;
                Tween();
            }
        }

        /// <summary>
        /// Works like Toggle but plays only when the direction must change to value; if the
        /// direction already matches, it returns. Before the first play, value is ignored and the
        /// configured direction is used.
        /// </summary>
        public void Toggle(bool value)
        {
            if (!SingleInstance)
            {
                throw new InvalidOperationException();
            }

            if (_coroutine != null)
            {
                throw new InvalidOperationException("Tweening is not stopped yet");
            }

            if (!IsValid)
            {
                throw new InvalidOperationException();
            }

            if (!Tweenable.IsInitialized)
            {
                Tween();
            }
            else if (Tweenable is Tweener tweener)
            {
                if (Tweenable.Inversed == value)
                {
                    return;
                }

                tweener.SetInversed(value);
                inversed = Tweenable.Inversed;
                Tween();
            }
        }

        /// <summary>
        /// Builds a new Tweenable immediately; a run already playing keeps the enumerator it
        /// captured.
        /// </summary>
        public void Rebuild()
        {
            _tweenable = Build();
        }

        protected abstract Tweenable Build();
    }

    /// <summary>
    /// Adds ease type and curve fields for subclasses that pass them to SetEase and SetCurve.
    /// </summary>
    public abstract class TweenEaseComponent : TweenComponent
    {
        [SerializeField]
        protected EasingCurve.EaseType ease;
        [SerializeField]
        protected AnimationCurve curve;
    }
}

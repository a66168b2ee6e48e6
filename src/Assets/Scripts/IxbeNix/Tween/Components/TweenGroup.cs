/*
 * Plays several tween components as one compound tween on its own coroutine. It uses the same
 * auto-start, pause and stop lifecycle as a single-instance tween component. Sequence members are
 * joined with the + operator, and the result is combined with each parallel member via *. This
 * builds one Tweenable that is cached and stepped frame by frame.
 */
using System;
using System.Linq;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/TweenGroup")]
    public sealed class TweenGroup : MonoBehaviour
    {
        [SerializeField]
        private TweenComponent[] _sequences;
        [SerializeField]
        private TweenComponent[] _parallels;
        [HideInInspector]
        [SerializeField]
        private bool _paused;
        [HideInInspector]
        [SerializeField]
        private bool _running;
        [SerializeField]
        private AutoTween _auto;

        private Tweenable _tweenable;

        /// <summary>
        /// Built once, on first read. Example: sequences A and B with parallel C give ((Empty + A)
        /// + B) * C. Each member's own cached Tweenable is passed in, which builds it if needed.
        /// </summary>
        private Tweenable Tweenable
        {
            get
            {
                if (_tweenable == null)
                {
                    // Tweener.Empty is the seed, so when both arrays are empty the group is just
                    // that empty tweener.
                    _tweenable = Tweener.Empty;

                    if (_sequences.Length > 0)
                    {
                        _tweenable = _sequences.Aggregate(_tweenable, (compounds, sequence) => compounds + sequence.Tweenable);
                    }

                    if (_parallels.Length > 0)
                    {
                        _tweenable = _parallels.Aggregate(_tweenable, (compounds, parallel) => compounds * parallel.Tweenable);
                    }
                }

                return _tweenable;
            }
        }

        private Coroutine _coroutine;

        private void Awake()
        {
            if (_auto == AutoTween.Awake)
            {
                Tween();
            }
        }

        private void OnEnable()
        {
            if (_auto == AutoTween.OnEnable)
            {
                Tween();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Start()
        {
            if (_auto == AutoTween.Start)
            {
                Tween();
            }
        }

        /// <summary>
        /// Uses the same stepping loop as the tween component: paused frames idle, otherwise the
        /// compound's Current is passed to Unity. On completion the compound is rewound and the
        /// handle cleared so Tween can replay it.
        /// </summary>
        private System.Collections.IEnumerator TweenCoroutine()
        {
            System.Collections.IEnumerator tweenable = Tweenable;
            _running = true;

            while (true)
            {
                if (_paused)
                {
                    yield return null;
                }
                else if (tweenable.MoveNext())
                {
                    yield return tweenable.Current;
                }
                else
                {
                    tweenable.Reset();
                    _coroutine = null;
                    break;
                }
            }

            _running = false;
        }

        /// <summary>
        /// Members are not validity-checked here; only inactivity throws. With a run present, this
        /// only unpauses.
        /// </summary>
        public void Tween()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                throw new InvalidOperationException("Component is not active");
            }

            _paused = false;

            if (_coroutine == null)
            {
                _coroutine = StartCoroutine(TweenCoroutine());
            }
        }

        /// <summary>
        /// Rewinds the compound so the next Tween starts from the beginning; the paused flag stays
        /// set until Tween clears it.
        /// </summary>
        public void Stop()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                Tweenable.Reset();
            }

            _coroutine = null;

            _running = false;
        }

        public void Pause()
        {
            _paused = true;
        }
    }
}

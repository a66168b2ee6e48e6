/*
 * Scales a UI target through four pointer states, each with its own scale, duration and easing.
 * Entering tweens to the hover scale, pressing to the press scale and releasing to the release
 * scale. Leaving returns to the scale cached at Start, using the hover timing. Every handler stops
 * the running coroutine and starts a new one that begins from the current scale, so rapid events
 * hand off without jumps. Without a target, the component disables itself at Start.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    /// <summary>
    /// 事件触发的UI物体缩放补间
    /// </summary>
    [Obsolete]
    [RequireComponent(typeof(Graphic))]
    [DisallowMultipleComponent]
    public class UITweenScaleByPointer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] protected RectTransform target;
        /// <summary>
        /// The scales in these states are absolute values, not multiples of the resting scale.
        /// </summary>
        [SerializeField] protected State hoverState;
        [SerializeField] protected State pressState;
        [SerializeField] protected State releaseState;
        protected Vector3 normalScale, lastScale;
        protected Coroutine tweenCoroutine;

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (tweenCoroutine != null)
            {
                StopCoroutine(tweenCoroutine);
            }
            tweenCoroutine = StartCoroutine(TweenTo(hoverState.scale, hoverState.duration, hoverState.easeType, hoverState.curve));
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (tweenCoroutine != null)
            {
                StopCoroutine(tweenCoroutine);
            }
            tweenCoroutine = StartCoroutine(TweenTo(pressState.scale, pressState.duration, pressState.easeType, pressState.curve));
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (tweenCoroutine != null)
            {
                StopCoroutine(tweenCoroutine);
            }
            // Release goes to releaseState.scale rather than the hover scale, even while the
            // pointer is still over the element.
            tweenCoroutine = StartCoroutine(TweenTo(releaseState.scale, releaseState.duration, releaseState.easeType, releaseState.curve));
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (tweenCoroutine != null)
            {
                StopCoroutine(tweenCoroutine);
            }
            // Exit reuses the hover duration and easing for the way back.
            tweenCoroutine = StartCoroutine(TweenTo(normalScale, hoverState.duration, hoverState.easeType, hoverState.curve));
        }

        protected virtual void Reset()
        {
            target = GetComponent<RectTransform>();
            // Defaults come from the scale at Reset time: 1.05x for hover, 0.95x for press and 1x
            // for release, with durations 0.1, 0.1 and 0.25. A scale of (2,2,1) gives a hover
            // scale of (2.1,2.1,1.05).
            hoverState = new State()
            {
                duration = 0.1f,
                scale = target.localScale * 1.05f
            };
            pressState = new State()
            {
                duration = 0.1f,
                scale = target.localScale * 0.95f
            };
            releaseState = new State()
            {
                duration = 0.25f,
                scale = target.localScale * 1f
            };
        }

        protected virtual void Start()
        {
            if (!target)
            {
                enabled = false;
                return;
            }
            // The resting scale is read only once, so later changes to the target's scale don't
            // move the exit destination.
            normalScale = target.localScale;
            lastScale = normalScale;
        }

        protected virtual IEnumerator TweenTo(Vector3 scale, float duration, EasingCurve.EaseType easeType, AnimationCurve curve)
        {
            float time = 0f;
            // lastScale is the start of this tween. It is taken from the current scale, so an
            // interrupted tween continues from where it stopped.
            lastScale = target.localScale;
            // The Custom type evaluates the state's AnimationCurve at the 0..1 progress; every
            // other type goes through EasingCurve over the range 0 to 1.
            Func<float, float> ease = (value) => easeType == EasingCurve.EaseType.Custom ? curve.Evaluate(value) : EasingCurve.GetValue(easeType, 0f, 1f, value);
            // A zero duration skips the loop and sets the end scale at once. Otherwise the loop
            // ends on the first frame where elapsed time reaches duration, and the scale then
            // snaps to the exact value.
            while (time < duration)
            {
                target.localScale = Vector3.LerpUnclamped(lastScale, scale, ease(time / duration));
                yield return null;
                time += Time.deltaTime;
            }
            target.localScale = scale;
            lastScale = scale;
            tweenCoroutine = null;
        }

        /// <summary>
        /// tween状态
        /// </summary>
        [Serializable]
        protected class State
        {
            [SerializeField] private bool _fold;
            /// <summary>
            /// Each State pairs a target scale with its timing; curve is read only when easeType is
            /// Custom.
            /// </summary>
            public Vector3 scale;
            [Range(0f, 1f)]
            public float duration;
            public EasingCurve.EaseType easeType;
            public AnimationCurve curve;
        }
    }
}

/*
 * Blends a UI target's position, rotation, scale and graphic colour between a resting state and
 * configured hover and pressed states in response to pointer events. Start captures the resting
 * state from the target. Entering and releasing tween to hover, pressing to down, and leaving back
 * to the resting state. Each handler stops all coroutines on this component before starting the
 * next tween. Each tween starts from a snapshot of the current values, so interrupted transitions
 * continue without jumps. Only channels whose flag is set are written.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    
    /// <summary>
    /// 事件触发的UI物体状态补间
    /// </summary>
    [Obsolete]
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class UITweenState : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] protected RectTransform target;
        [SerializeField] protected EasingCurve.EaseType easeType;
        [SerializeField] protected bool tweenPosition;
        [SerializeField] protected bool tweenRotation;
        [SerializeField] protected bool tweenScale;
        [SerializeField] protected bool tweenColor;
        /// <summary>
        /// hover and down hold absolute values, and any channel whose flag is off is ignored even
        /// if set here.
        /// </summary>
        [SerializeField] protected State hover;
        [SerializeField] protected State down;
        /// <summary>
        /// normal is captured in Start, and last is the starting point of the current or most
        /// recent tween.
        /// </summary>
        protected State normal;
        protected State last;
        protected Graphic graphic;
        [Range(0f, 0.5f)]
        [SerializeField] protected float duration = 0.1f;

        protected virtual void Reset()
        {
            target = GetComponent<RectTransform>();
            graphic = GetComponent<Graphic>();
            // Defaults copy the current transform into both states, so enabling a channel has no
            // visible effect until its values are edited.
            hover = new State() { position = target.localPosition, rotation = target.localRotation.eulerAngles, scale = target.localScale };
            down = new State() { position = target.localPosition, rotation = target.localRotation.eulerAngles, scale = target.localScale };
            if (graphic)
            {
                hover.color = graphic.color;
                down.color = graphic.color;
            }
        }

        protected virtual void Start()
        {
            if (!target)
            {
                enabled = false;
                return;
            }
            // The graphic is looked up on the target, which may differ from this object, whereas
            // Reset looks on this object.
            graphic = target.GetComponent<Graphic>();
            normal = new State() { position = target.localPosition, rotation = target.localRotation.eulerAngles, scale = target.localScale };
            if (graphic)
            {
                normal.color = graphic.color;
            }
            last = normal;
        }

        /// <summary>
        /// The handlers use target and normal, so they rely on Start having run with a target
        /// assigned.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData) { StopAllCoroutines(); StartCoroutine(TweenToState(hover)); }

        public void OnPointerDown(PointerEventData eventData) { StopAllCoroutines(); StartCoroutine(TweenToState(down)); }

        public void OnPointerUp(PointerEventData eventData) { StopAllCoroutines(); StartCoroutine(TweenToState(hover)); }

        public void OnPointerExit(PointerEventData eventData) { StopAllCoroutines(); StartCoroutine(TweenToState(normal)); }

        protected virtual IEnumerator TweenToState(State state)
        {
            float time = 0f;
            // Without a graphic, colour falls back to the previous last colour; the colour channel
            // isn't written in that case anyway.
            last = new State() { position = target.localPosition, rotation = target.localRotation.eulerAngles, scale = target.localScale, color = graphic ? graphic.color : last.color };
            while (time < duration)
            {
                // Progress goes through EasingCurve over 0..1. Time is added after the yield, so
                // the first frame uses progress 0.
                OnUpdateTween(state, EasingCurve.GetValue(easeType, 0f, 1f, time / duration));
                yield return null;
                time += Time.deltaTime;
            }
            // A final write at 1 lands on the exact values, and with a zero duration it is the
            // only write.
            OnUpdateTween(state, 1f);
            last = state;
        }

        protected virtual void OnUpdateTween(State state, float percent)
        {
            if (tweenPosition)
            {
                target.localPosition = Vector3.LerpUnclamped(last.position, state.position, percent);
            }
            if (tweenRotation)
            {
                // Rotation is kept as Euler angles but blended as quaternions built from them,
                // rather than by lerping the angles.
                target.localRotation = Quaternion.SlerpUnclamped(Quaternion.Euler(last.rotation), Quaternion.Euler(state.rotation), percent);
            }
            if (tweenScale)
            {
                target.localScale = Vector3.LerpUnclamped(last.scale, state.scale, percent);
            }
            if (tweenColor && graphic)
            {
                // Colour needs both its flag and a graphic on the target.
                graphic.color = Color.LerpUnclamped(last.color, state.color, percent);
            }
        }

        /// <summary>
        /// tween状态
        /// </summary>
        [Serializable]
        protected class State
        {
            /// <summary>
            /// Position, rotation and scale are local values of the target, with rotation in Euler
            /// degrees.
            /// </summary>
            public Vector3 position;
            public Vector3 rotation;
            public Vector3 scale;
            public Color color;
        }
    }
}

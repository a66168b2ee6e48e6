/*
 * Shrinks a UI element while it is pressed and restores it on release, using one coroutine per
 * transition. Start caches the resting scale and the pressed scale. Pointer down tweens to the
 * pressed scale and pointer up tweens back to the resting one. Each handler stops the running
 * coroutine first, so only one coroutine drives the scale. Presses are ignored while an attached
 * Selectable is not interactable.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    /// <summary>
    /// 点击时，UI物体缩小、松开时，UI物体恢复
    /// </summary>
    [Obsolete]
    [RequireComponent(typeof(Graphic))]
    [DisallowMultipleComponent]
    public class UITweenScaleByClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] protected Vector3 multiply = new Vector3(0.95f, 0.95f, 1.00f);
        [Range(0.05f, 1f)]
        [SerializeField] protected float duration = 0.05f;
        [SerializeField] protected EasingCurve.EaseType easeType = EasingCurve.EaseType.EaseOutQuint;
        protected RectTransform target;
        protected Vector3 normal, to;
        protected Coroutine tweenCoroutine;
        protected Selectable selectable;

        protected virtual IEnumerator TweenTo(Vector3 scale)
        {
            float time = 0f;
            // Starts from the current scale, so a release in the middle of the shrink reverses
            // smoothly from wherever it stopped.
            Vector3 from = target.localScale;
            while (time < duration)
            {
                target.localScale = Vector3.LerpUnclamped(from, scale, EasingCurve.GetValue(easeType, 0f, 1f, time / duration));
                yield return null;
                // Time advances after the yield, so the first frame draws the start of the curve.
                // After the loop, the scale snaps to the exact end value, and a zero duration
                // skips the loop entirely.
                time += Time.deltaTime;
            }
            target.localScale = scale;
            tweenCoroutine = null;
        }

        protected virtual void Start()
        {
            target = GetComponent<RectTransform>();
            normal = target.localScale;
            // Per-component product: a resting scale of (2,2,1) with the default multiply gives
            // (1.9,1.9,1).
            to = new Vector3(normal.x * multiply.x, normal.y * multiply.y, normal.z * multiply.z);
            selectable = GetComponent<Selectable>();
        }

        /// <summary>
        /// Both handlers use target and the scales cached in Start, so they rely on Start having
        /// run.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (selectable && !selectable.interactable) { return; }
            if (tweenCoroutine != null)
            {
                StopCoroutine(tweenCoroutine);
            }
            tweenCoroutine = StartCoroutine(TweenTo(to));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (selectable && !selectable.interactable) { return; }
            if (tweenCoroutine != null)
            {
                StopCoroutine(tweenCoroutine);
            }
            tweenCoroutine = StartCoroutine(TweenTo(normal));
        }
    }
}

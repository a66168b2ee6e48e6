/*
 * Drags a RectTransform sideways and then lets it settle at one of two end points. While dragging,
 * x follows the pointer within min.x and max.x. The drag direction picks the end: a rightward
 * delta chooses max, and a leftward or zero delta chooses min. When the drag ends, the current
 * position becomes the start of a tween to that end, and the backward flag is set from which end
 * was chosen. Raycasts only hit inside bounds.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    /// <summary>
    /// 事件触发的UI物体位置补间
    /// <para>拖动之后补间，类似Scroll。</para>
    /// </summary>
    [Obsolete]
    [RequireComponent(typeof(Graphic))]
    [DisallowMultipleComponent]
    public class UITweenPositionByDrag : TweenBase, IDragHandler, IEndDragHandler, ICanvasRaycastFilter
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        /// <summary>用于检测拖动区域的RectTransform</summary>
        [SerializeField] protected RectTransform bounds;
        [SerializeField] protected Vector3 min, max;
        protected Vector3 from, to;
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            var pos = target.localPosition;
            pos.x = Mathf.Clamp(pos.x + eventData.delta.x, min.x, max.x);
            target.localPosition = pos;
            // Only the last drag event's direction counts: dragging right and then ending with a
            // delta of -2 sends the target to min.
            to = eventData.delta.x > 0f ? max : min;
        }
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            from = target.localPosition;
            Tween();
        }
        protected override bool IsValid { get { return base.IsValid && target; } }
        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            if (target)
            {
                // Reset makes min and max equal to the current position, so the range must be
                // widened in the inspector before a drag moves anything.
                min = target.localPosition;
                max = target.localPosition;
                bounds = target;
            }
        }
        protected override void OnUpdateTween(float percent) { target.localPosition = Vector3.LerpUnclamped(from, to, percent); }
        protected override void OnEndTween() { backward = to == min; }
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(bounds, sp, eventCamera);
        }
    }
}

/*
 * Moves a RectTransform toward the point the user clicks on this object, keeping the target's
 * depth. A click converts the pointer position into local coordinates of this object's
 * RectTransform. It then records the target's current position as the start and that point as the
 * end, raises the clicked flag and starts the tween. The flag keeps IsValid false until a click
 * arrives, and it is cleared when the tween ends.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    /// <summary>
    /// 事件触发的UI物体位置补间
    /// <para>点击之后补间到点击的位置。</para>
    /// </summary>
    [Obsolete]
    [RequireComponent(typeof(Graphic))]
    [DisallowMultipleComponent]
    public class UITweenPositionByClick : TweenBase, IPointerClickHandler
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        protected Vector3 from, to;
        protected bool clicked;
        protected override bool IsValid { get { return base.IsValid && target && clicked; } }
        protected override void OnUpdateTween(float percent) { target.localPosition = Vector3.LerpUnclamped(from, to, percent); }
        protected override void OnEndTween() { clicked = false; }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!target) { return; }
            Vector2 pointer;
            bool hit = RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out pointer);
            // When the screen point can't be projected onto the rectangle's plane, the click is
            // dropped and from, to and clicked stay unchanged.
            if (!hit) { return; }
            from = target.localPosition;
            to = pointer;
            to.z = from.z;
            clicked = true;
            Tween();
        }
    }
}

/*
 * Tweens a RectTransform's local position from wherever it is when a run begins to the fixed to
 * point. OnBeginTween records the start, and OnUpdateTween depends on it having run. Because each
 * run starts from the current position, a second run after reaching to doesn't move the target. In
 * the editor, a gizmo line shows the path in world space.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI物体位置补间
    /// <para>从当前坐标补间到指定坐标。</para>
    /// </summary>
    [Obsolete]
    public class UITweenPositionTo : TweenBase
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        [SerializeField] protected Vector3 to;
        protected Vector3 from;
        protected override bool IsValid { get { return base.IsValid && target; } }
        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            // Reset copies the current position into to, so nothing moves until to is edited.
            if (target) { to = target.localPosition; }
        }
        protected override void OnBeginTween() { from = target.localPosition; }
        protected override void OnUpdateTween(float percent) { target.localPosition = Vector3.LerpUnclamped(from, to, percent); }
        protected virtual void OnDrawGizmosSelected()
        {
            if (target && !Application.isPlaying)
            {
                Gizmos.color = autoTween == AutoTween.None ? Color.yellow : Color.red;
                Gizmos.DrawLine(target.parent.TransformPoint(target.localPosition), target.parent.TransformPoint(to));
            }
        }
    }
}

/*
 * Tweens a RectTransform's local scale between two fixed vectors from the inspector, linearly by
 * the tween percent. Both ends default to the current scale on Reset. Since the interpolation is
 * unclamped, a percent above 1 or below 0 pushes the scale past the ends.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI物体缩放补间
    /// <para>从指定的起始缩放补间到指定的目标缩放。</para>
    /// </summary>
    [Obsolete]
    public class UITweenScale : TweenBase
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        [SerializeField] protected Vector3 from, to;
        protected override bool IsValid { get { return base.IsValid && target; } }
        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            if (target)
            {
                from = target.localScale;
                to = target.localScale;
            }
        }
        protected override void OnUpdateTween(float percent) { target.localScale = Vector3.LerpUnclamped(from, to, percent); }
    }
}

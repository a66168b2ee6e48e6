/*
 * Grows or shrinks a RectTransform's local scale by a fixed amount relative to its scale at the
 * start of each run. From (1,1,1) with add (0.5,0.5,0), a run ends at (1.5,1.5,1). The next run
 * starts there and ends at (2,2,1).
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI物体缩放补间
    /// <para>每次记录目标当前缩放，根据指定的缩放增量进行补间，进行补间后缩放 = 补间之前的缩放 + 缩放增量。</para>
    /// </summary>
    [Obsolete]
    public class UITweenScaleAdd : TweenBase
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        [SerializeField] protected Vector3 add;
        protected Vector3 from, to;
        protected override bool IsValid { get { return base.IsValid && target; } }
        protected override void Reset() { target = GetComponent<RectTransform>(); }
        protected override void OnBeginTween()
        {
            from = target.localScale;
            to = from + add;
        }
        protected override void OnUpdateTween(float percent) { target.localScale = Vector3.LerpUnclamped(from, to, percent); }
    }
}

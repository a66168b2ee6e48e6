/*
 * Rotates a RectTransform by a fixed Euler increment relative to its rotation at the start of each
 * run. It slerps from the recorded rotation to that rotation times the increment.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI物体旋转补间
    /// <para>每次记录目标当前旋转，根据指定的旋转增量进行补间，进行补间后旋转 = 补间之前的旋转 * 补间到的旋转。</para>
    /// </summary>
    [Obsolete]
    public class UITweenRotationAdd : TweenBase
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        [SerializeField] protected Vector3 add;
        protected Quaternion from, to;
        protected override bool IsValid { get { return base.IsValid && target; } }
        protected override void Reset() { target = GetComponent<RectTransform>(); }
        protected override void OnBeginTween()
        {
            from = target.localRotation;
            // Multiplying on the right applies add in the target's own local axes. Runs
            // accumulate: add (0,0,90) from identity ends at 90 degrees, and a second run ends at
            // 180.
            to = from * Quaternion.Euler(add);
        }
        protected override void OnUpdateTween(float percent) { target.localRotation = Quaternion.SlerpUnclamped(from, to, percent); }
    }
}

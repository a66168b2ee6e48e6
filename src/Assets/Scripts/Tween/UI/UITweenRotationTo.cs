/*
 * Rotates a RectTransform from its rotation at the start of each run to a fixed Euler rotation set
 * in the inspector. OnBeginTween records the current rotation and converts the target angles once,
 * and each update slerps between the two.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI物体旋转补间
    /// <para>从当前旋转补间到指定旋转。</para>
    /// </summary>
    [Obsolete]
    public class UITweenRotationTo : TweenBase
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        [SerializeField] protected Vector3 to;
        protected Quaternion from, toQuaternion;
        protected override bool IsValid { get { return base.IsValid && target; } }
        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            // Reset copies the current rotation, so the tween does nothing until to is edited.
            if (target) { to = target.localRotation.eulerAngles; }
        }
        protected override void OnBeginTween()
        {
            from = target.localRotation;
            toQuaternion = Quaternion.Euler(to);
        }
        protected override void OnUpdateTween(float percent) { target.localRotation = Quaternion.SlerpUnclamped(from, toQuaternion, percent); }
    }
}

/*
 * Tweens a RectTransform's local rotation between two Euler angles set in the inspector. The
 * angles become quaternions when a run begins, so inspector edits apply from the next run. Each
 * frame then slerps between the two quaternions by the tween percent instead of interpolating the
 * three angles separately.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI物体旋转补间
    /// <para>从指定的起始旋转补间到指定的目标旋转。</para>
    /// </summary>
    [Obsolete]
    public class UITweenRotation : TweenBase
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        [SerializeField] protected Vector3 from, to;
        protected Quaternion fromQuaternion, toQuaternion;
        protected override bool IsValid { get { return base.IsValid && target; } }
        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            if (target)
            {
                from = target.localRotation.eulerAngles;
                to = target.localRotation.eulerAngles;
            }
        }
        protected override void OnBeginTween()
        {
            // Converted once per run rather than per frame, because OnUpdateTween reads only these
            // cached quaternions.
            fromQuaternion = Quaternion.Euler(from);
            toQuaternion = Quaternion.Euler(to);
        }
        protected override void OnUpdateTween(float percent) { target.localRotation = Quaternion.SlerpUnclamped(fromQuaternion, toQuaternion, percent); }
    }
}

/*
 * Rotates a RectTransform through a list of Euler angles as the tween percent goes from 0 to 1,
 * with each pair of neighbours taking an equal share of the percent. The angles become quaternions
 * when a run begins. index is carried between updates, and each frame slerps between the two
 * quaternions of the current segment. IsValid needs at least two entries.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI物体路径旋转补间
    /// <para>正向和反向效果相同。</para>
    /// </summary>
    [Obsolete]
    public class UITweenRotationPath : TweenBase
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        [SerializeField] protected Vector3[] path;
        protected int index;
        protected Quaternion[] quaternions;
        protected override bool IsValid { get { return base.IsValid && target && path.Length > 1; } }
        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            if (target) { path = new Vector3[] { target.localRotation.eulerAngles }; }
        }
        /// <summary>
        /// Rebuilt from path on each begin, so edits to path apply to the next run; OnUpdateTween
        /// reads only this array.
        /// </summary>
        protected override void OnBeginTween() { quaternions = path.Select(euler => Quaternion.Euler(euler)).ToArray(); }
        protected override void OnUpdateTween(float percent)
        {
            switch (state)
            {
                case State.Forward:
                    if (percent <= 0f) { index = 0; }
                    // With 4 entries and percent 0.5, 0.5 > 1/3 moves index to 1 and 0.5 > 2/3
                    // fails. Then t = 0.5*3 - 1 = 0.5 slerps halfway between entries 1 and 2.
                    while (percent > (index + 1f) / (quaternions.Length - 1) && index < quaternions.Length - 2) { index++; }
                    target.localRotation = Quaternion.SlerpUnclamped(quaternions[index], quaternions[index + 1], percent * (quaternions.Length - 1) - index);
                    break;

                case State.Backward:
                    if (percent >= 1f) { index = quaternions.Length - 1; }
                    // Backward counterpart: with 4 entries and percent 0.5, index falls from 3 to
                    // 2 and stops because 0.5 < 1/3 fails. Then t = 2 - 1.5 = 0.5, halfway from
                    // entry 2 toward entry 1.
                    while (percent < (index - 1f) / (quaternions.Length - 1) && index > 1) { index--; }
                    target.localRotation = Quaternion.SlerpUnclamped(quaternions[index], quaternions[index - 1], index - percent * (quaternions.Length - 1));
                    break;
            }
        }
    }
}

/*
 * Scales a RectTransform through a list of scales as the tween percent runs from 0 to 1, giving
 * each neighbouring pair an equal share of the percent and lerping within it. index keeps the
 * current segment between updates. Forward playback resets it at percent 0 or below and scans
 * upward; backward playback resets it at 1 or above and scans downward.
 */
namespace Ixvalin.Tween.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// UI物体路径缩放补间
    /// <para>正向和反向效果相同。</para>
    /// </summary>
    [Obsolete]
    public class UITweenScalePath : TweenBase
    {
        /// <summary>套在目标上的RectTransform</summary>
        [SerializeField] protected RectTransform target;
        [SerializeField] protected Vector3[] path;
        protected int index;
        protected override bool IsValid { get { return base.IsValid && target && path.Length > 1; } }
        protected override void Reset()
        {
            target = GetComponent<RectTransform>();
            if (target) { path = new Vector3[] { target.localScale }; }
        }
        protected override void OnUpdateTween(float percent)
        {
            switch (state)
            {
                case State.Forward:
                    if (percent <= 0f) { index = 0; }
                    // With 5 scales and percent 0.6, index climbs to 2 because 0.6 > 0.5 but not
                    // 0.75. Then t = 0.6*4 - 2 = 0.4 between path[2] and path[3].
                    while (percent > (index + 1f) / (path.Length - 1) && index < path.Length - 2) { index++; }
                    target.localScale = Vector3.LerpUnclamped(path[index], path[index + 1], percent * (path.Length - 1) - index);
                    break;

                case State.Backward:
                    if (percent >= 1f) { index = path.Length - 1; }
                    while (percent < (index - 1f) / (path.Length - 1) && index > 1) { index--; }
                    // Backward with 5 scales at percent 0.6: index falls from 4 to 3 because 0.6 <
                    // 0.75 but not 0.5. Then t = 3 - 2.4 = 0.6 from path[3] toward path[2], the
                    // same point the forward pass gives at 0.6.
                    target.localScale = Vector3.LerpUnclamped(path[index], path[index - 1], index - percent * (path.Length - 1));
                    break;
            }
        }
    }
}

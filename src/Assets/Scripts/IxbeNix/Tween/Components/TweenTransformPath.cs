/*
 * Base for waypoint tweens on a Transform. A target and at least two waypoints are needed, and
 * derived Reset methods seed only the first point.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    public abstract class TweenTransformPath : TweenComponent
    {
        [SerializeField]
        protected Transform target;
        [SerializeField]
        protected Vector3[] path;

        public sealed override Object Target { get { return target; } }

        /// <summary>
        /// Sealed, so every path subclass shares the two-point minimum.
        /// </summary>
        protected sealed override bool IsValid { get { return target && path.Length > 1; } }

        protected override void Reset()
        {
            target = transform;
        }
    }
}

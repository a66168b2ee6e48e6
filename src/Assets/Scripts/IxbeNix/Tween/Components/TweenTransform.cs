/*
 * Shared base for Transform tweens. It holds the target and the from, to and add vectors, plus the
 * flags that derived Build methods check in priority order. enableTo starts true, so a new
 * component tweens to `to` unless that is changed.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    public abstract class TweenTransform : TweenEaseComponent
    {
        [SerializeField]
        protected Transform target;
        [SerializeField]
        protected Vector3 from;
        [SerializeField]
        protected Vector3 to;
        [SerializeField]
        protected Vector3 add;

        [SerializeField]
        protected bool enableFrom;
        [SerializeField]
        protected bool enableAdd;
        [SerializeField]
        protected bool enableTo = true;

        /// <summary>
        /// Sealed, so every derived tween reports the Transform it animates.
        /// </summary>
        public sealed override Object Target { get { return target; } }

        protected override bool IsValid { get { return target; } }

        protected override void Reset()
        {
            target = transform;
        }
    }
}

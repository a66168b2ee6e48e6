/*
 * Builds and plays a MaskTweener configured for a camera with from and to colours, plane distance,
 * layer, order, raycast blocking and persistence, plus the shared timing and easing values. It
 * keeps its own reference to the last built tweener so Cleanup can dispose of it.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Mask")]
    public sealed class TweenMask : TweenEaseComponent
    {
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private Color _from;
        [SerializeField]
        private Color _to = Color.black;
        [SerializeField]
        private float _distance = .3f;
        [SerializeField]
        private bool _raycast;
        [SerializeField]
        private int _layer;
        [SerializeField]
        private int _order;
        [SerializeField]
        private bool _persistent = true;

        /// <summary>
        /// Separate from the base class's private cache; it holds the last built MaskTweener so
        /// that tweener can be disposed before the next build.
        /// </summary>
        private Tweenable _tweenable;

        public override Object Target => _camera;

        /// <summary>
        /// Always true, so Tween never refuses on configuration grounds, even with no camera
        /// assigned.
        /// </summary>
        protected override bool IsValid => true;

        protected override void Reset()
        {
            _camera = GetComponent<Camera>();
        }

        protected override Tweenable Build()
        {
            // Disposes the previous tweener first, so Rebuild does not leave it undisposed.
            Cleanup();

            _tweenable = new MaskTweener()
                        .SetDuration(duration)
                        .SetFrom(_from)
                        .SetTo(_to)
                        .SetPersistent(_persistent)
                        .SetBlockRaycast(_raycast)
                        .SetCamera(_camera)
                        .SetLayer(_layer)
                        .SetOrder(_order)
                        .SetPlaneDistance(_distance)
                        .SetDelay(delay)
                        .SetCurve(curve)
                        .SetEase(ease)
                        .SetIgnoreTimeScale(ignoreTimeScale)
                        .SetInversed(inversed)
                        .SetLoop(loop);

            return _tweenable;
        }

        /// <summary>
        /// Public so callers can release the tweener without rebuilding; it does nothing unless the
        /// tweener implements IDisposable.
        /// </summary>
        public void Cleanup()
        {
            if (_tweenable is System.IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}

/*
 * Turns a Transform towards a goal rotation by at most _maxDegrees, in the given Space. The goal
 * comes either from another Transform or from _toVector, chosen by _type. IsValid checks the
 * Transform reference only in Transform mode.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Run Rotate Towards")]
    public sealed class RunRotateTowards : RunComponent
    {
        public enum PointType
        {
            Transform,
            Position,
        }

        [SerializeField]
        private Transform _target;

        [SerializeField]
        private PointType _type;

        [SerializeField]
        private Transform _toTransform;

        /// <summary>
        /// Read as Euler angles in degrees, not as a point: (0, 90, 0) becomes a goal of 90 degrees
        /// about Y.
        /// </summary>
        [SerializeField]
        private Vector3 _toVector;

        [SerializeField]
        private Space _space;

        /// <summary>
        /// Reset leaves this at zero.
        /// </summary>
        [SerializeField]
        private float _maxDegrees;

        public override Object Target
        {
            get { return _target; }
        }

        protected override bool IsValid
        {
            get
            {
                if (!_target)
                {
                    return false;
                }

                switch (_type)
                {
                    case PointType.Transform:
                        return _toTransform;
                }
                return true;
            }
        }

        protected override void Reset()
        {
            _target = transform;
        }

        protected override Runner Build()
        {
            switch (_type)
            {
                case PointType.Transform:
                    return FlexiTween.RunRotateTowards(_target, _toTransform, _space, _maxDegrees);
                case PointType.Position:
                    // Quaternion.Euler turns the stored angles into the goal rotation.
                    return FlexiTween.RunRotateTowards(_target, Quaternion.Euler(_toVector), _space, _maxDegrees);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}

/*
 * Rotates a Transform around a pivot by an angle about an axis. The pivot is either another
 * Transform or a fixed position, chosen by _type. IsValid requires the pivot Transform only in
 * Transform mode, and Build passes the pivot, _axis and _angle to the matching
 * FlexiTween.RunRotateAround overload.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Run Rotate Around")]
    public class RunRotateAround : RunComponent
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
        private Transform _pointTransform;

        [SerializeField]
        private Vector3 _pointPosition;

        /// <summary>
        /// Reset does not set this, so a new component starts with a zero axis.
        /// </summary>
        [SerializeField]
        private Vector3 _axis;

        [SerializeField]
        private float _angle;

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

                // Position mode needs only the target, because the pivot is a vector that always
                // has a value.
                switch (_type)
                {
                    case PointType.Transform:
                        return _pointTransform;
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
                    return FlexiTween.RunRotateAround(_target, _pointTransform, _axis, _angle);
                case PointType.Position:
                    return FlexiTween.RunRotateAround(_target, _pointPosition, _axis, _angle);
                default:
                    // Reached only for a _type value outside the enum.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}

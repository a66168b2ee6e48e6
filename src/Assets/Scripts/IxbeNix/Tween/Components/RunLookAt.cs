/*
 * Configures a look-at runner for a Transform from serialized inspector fields. The aim point is
 * either another Transform or a fixed position, chosen by _type. IsValid checks that the fields
 * this mode needs are set, and Build hands them, with the world up vector, to the matching
 * FlexiTween.RunLookAt overload.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Run Look At")]
    public sealed class RunLookAt : RunComponent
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

        [SerializeField]
        private Vector3 _worldUp;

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

                // Only Transform mode needs an extra reference; a Position point is a plain vector
                // and always has a value.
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
            _type = PointType.Transform;
            _target = transform;
            // Vector3.up is set here because a new component's serialized Vector3 otherwise starts
            // at zero.
            _worldUp = Vector3.up;
        }

        protected override Runner Build()
        {
            switch (_type)
            {
                case PointType.Transform:
                    return FlexiTween.RunLookAt(_target, _pointTransform, _worldUp);
                case PointType.Position:
                    return FlexiTween.RunLookAt(_target, _pointPosition, _worldUp);
                default:
                    // Reached only for a _type value outside the enum, such as an integer cast to
                    // PointType.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}

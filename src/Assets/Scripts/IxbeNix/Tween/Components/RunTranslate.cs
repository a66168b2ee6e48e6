/*
 * Moves a Transform by _translation, either in a Space or relative to another Transform, chosen by
 * _type. IsValid requires _relative only in Transform mode, and Build forwards to the matching
 * FlexiTween.RunTranslate overload.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Run Translate")]
    public sealed class RunTranslate : RunComponent
    {
        public enum RelativeType
        {
            Space,
            Transform,
        }

        [SerializeField]
        private Transform _target;

        /// <summary>
        /// Defaults to Space, the first enum value. Together with _space defaulting to Space.World,
        /// a fresh component translates in world space without needing _relative.
        /// </summary>
        [SerializeField]
        private RelativeType _type;

        [SerializeField]
        private Vector3 _translation;

        [SerializeField]
        private Space _space;

        [SerializeField]
        private Transform _relative;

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
                    case RelativeType.Transform:
                        return _relative;					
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
                case RelativeType.Transform:
                    return FlexiTween.RunTranslate(_target, _translation, _relative);
                case RelativeType.Space:
                    // In Space mode, _relative is ignored even if it is set.
                    return FlexiTween.RunTranslate(_target, _translation, _space);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}

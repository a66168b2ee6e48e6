/*
 * Rotates a Transform by serialized Euler angles in the chosen Space through FlexiTween.RunRotate.
 * It is valid whenever a target is set, and Reset points it at this object's Transform.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Run Rotate")]
    public sealed class RunRotate : RunComponent
    {
        [SerializeField]
        private Transform _target;

        [SerializeField]
        private Vector3 _eulerAngles;

        [SerializeField]
        private Space _space;

        public override Object Target
        {
            get { return _target; }
        }

        protected override bool IsValid
        {
            // Unity's Object-to-bool conversion also treats a destroyed Transform as missing.
            get { return _target; }
        }

        protected override void Reset()
        {
            _target = transform;
        }

        protected override Runner Build()
        {
            return FlexiTween.RunRotate(_target, _eulerAngles, _space);
        }
    }
}

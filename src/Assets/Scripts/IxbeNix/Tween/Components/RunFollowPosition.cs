/*
 * Configures a FlexiTween follow-position runner from inspector fields. It is valid only with both
 * transforms set, and Reset defaults the target to this object's transform.
 */
using UnityEngine;

namespace IxbeNix.Tween.Components {
	[AddComponentMenu("FlexiTween/Run Follow Position")]
	public sealed class RunFollowPosition : RunComponent {
		[SerializeField] private Transform _target;
		[SerializeField] private Transform _point;
		[SerializeField] private Vector3 _velocity;
		[SerializeField] private Vector3 _distance = new Vector3(0f, 5f, -10f);
		[SerializeField] private float _smoothTime = 0.3f;
		[SerializeField] private float _maxSpeed = Mathf.Infinity;

		public override Object Target {
			get { return _target; }
		}

		protected override bool IsValid {
			get { return _target && _point; }
		}

		protected override void Reset() {
			_target = transform;
		}

		protected override FlexiTween.Runner Build() {
			// Values are read at Build. The Vector3 velocity is passed by value, so the runner
			// never updates the serialized field.
			return FlexiTween.RunFollowPosition(_target, _point, _velocity, _distance, _smoothTime, _maxSpeed);
		}
	}
}

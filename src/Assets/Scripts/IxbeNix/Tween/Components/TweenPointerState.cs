/*
 * Moves a UI Graphic between three inspector-defined states (normal, hover and pressed) in
 * response to pointer events. Each handler stops the running tween, points _state at the new state
 * and starts a new tween. Build reads _state and tweens only the channels whose flags are set.
 * Enabling tweens toward normal. Disabling writes the normal values straight back without
 * tweening.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IxbeNix.Tween.Components
{
	[RequireComponent(typeof(Graphic))]
	[AddComponentMenu("FlexiTween/Tween Pointer State")]
	public sealed class TweenPointerState : TweenEaseComponent, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
	{
		/// <summary>
		/// One target pose; position and scale are local, and rotation is stored as Euler angles.
		/// </summary>
		[Serializable]
		public class State : ICloneable
		{
			public bool enabled;
			public Vector3 position;
			public Vector3 rotation;
			public Vector3 scale;
			public Color color;

			public object Clone()
			{
				// MemberwiseClone copies every field, and all fields are value types, so the copy
				// shares nothing with the original.
				return MemberwiseClone();
			}
		}

		#region Inspector
		[SerializeField]
		private Graphic _target;

		[SerializeField]
		private State _normal;

		[SerializeField]
		private State _hover;

		[SerializeField]
		private State _pressed;

		[SerializeField]
		private bool _position;

		[SerializeField]
		private bool _rotation;

		[SerializeField]
		private bool _scale;

		[SerializeField]
		private bool _color;
		#endregion

		/// <summary>
		/// Build reads this field, so each handler sets it before calling Tween.
		/// </summary>
		private State _state;

		#region EventHandler
		/// <summary>
		/// Does nothing; the press and release transitions come from the down and up handlers.
		/// </summary>
		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
		}

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			// Stop runs first so the previous tween does not keep running alongside the one
			// started here.
			Stop();
			_state = _pressed;
			this.Tween();
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			Stop();
			// Release goes to hover rather than normal; leaving the graphic is handled by the exit
			// handler.
			_state = _hover;
			this.Tween();
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			Stop();
			_state = _hover;
			this.Tween();
		}

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			Stop();
			_state = _normal;
			this.Tween();
		}
		#endregion

		#region Overrides
		public override UnityEngine.Object Target
		{
			get { return _target; }
		}

		protected override bool IsValid
		{
			get { return _target; }
		}

		public override bool SingleInstance
		{
			get { return false; }
		}

		protected override void Reset()
		{
			_target = GetComponent<Graphic>();
			if (_target)
			{
				// Normal is captured from the current transform and color. Hover and pressed are
				// separate clones, so editing one in the inspector does not change the others.
				_normal = new State
				{
					position = _target.transform.localPosition,
					rotation = _target.transform.localRotation.eulerAngles,
					scale = _target.transform.localScale,
					color = _target.color
				};
				_hover = (State) _normal.Clone();
				_pressed = (State) _normal.Clone();

				duration = .05f;
			}
		}

		protected override void OnEnable()
		{
			// Sets _state before Tween so that Build targets normal; base.OnEnable runs after.
			_state = _normal;
			this.Tween();
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// All four values are reset whatever the channel flags say, so a disabled graphic is
			// left in its normal pose.
			_target.transform.localPosition = _normal.position;
			_target.transform.localRotation = Quaternion.Euler(_normal.rotation);
			_target.transform.localScale = _normal.scale;
			_target.color = _normal.color;
		}

		protected override FlexiTween.Tweenable Build()
		{
			// A channel whose flag is off contributes Tweener.Empty, and the four parts are
			// combined with FlexiTween's * operator. Position and rotation use Space.Self to match
			// the local values captured in Reset.
			return (_position
				       ? FlexiTween.TweenPositionTo(_target.transform, _state.position)
					       .SetSpace(Space.Self)
					       .SetDuration(duration)
					       .SetDelay(delay)
					       .SetCurve(curve)
					       .SetEase(ease)
					       .SetIgnoreTimeScale(ignoreTimeScale)
					       .SetInversed(inversed)
					       .SetLoop(loop)
				       : FlexiTween.Tweener.Empty) *
			       (_rotation
				       ? FlexiTween.TweenRotationTo(_target.transform, Quaternion.Euler(_state.rotation))
					       .SetSpace(Space.Self)
					       .SetDuration(duration)
					       .SetDelay(delay)
					       .SetCurve(curve)
					       .SetEase(ease)
					       .SetIgnoreTimeScale(ignoreTimeScale)
					       .SetInversed(inversed)
					       .SetLoop(loop)
				       : FlexiTween.Tweener.Empty) *
			       (_scale
				       ? FlexiTween.TweenScaleTo(_target.transform, _state.scale)
					       .SetDuration(duration)
					       .SetDelay(delay)
					       .SetCurve(curve)
					       .SetEase(ease)
					       .SetIgnoreTimeScale(ignoreTimeScale)
					       .SetInversed(inversed)
					       .SetLoop(loop)
				       : FlexiTween.Tweener.Empty) *
			       (_color
				       ? FlexiTween.TweenColorTo(_target, _state.color)
					       .SetDuration(duration)
					       .SetDelay(delay)
					       .SetCurve(curve)
					       .SetEase(ease)
					       .SetIgnoreTimeScale(ignoreTimeScale)
					       .SetInversed(inversed)
					       .SetLoop(loop)
				       : FlexiTween.Tweener.Empty);
		}
		#endregion
	}
}

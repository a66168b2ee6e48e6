/*
 * Tweens the progress of a Slider, Scrollbar or ScrollRect, with _target choosing which of the
 * three referenced components is used. Target and IsValid both switch on that choice, so
 * references to the other two are ignored. Build picks a from-to, from-only or to-only FlexiTween
 * call from the enable flags. It passes the axis only for ScrollRect and then applies the shared
 * timing and easing settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxbeNix.Tween.Components
{
	[AddComponentMenu("FlexiTween/Tween Progress")]
	public sealed class TweenProgress : TweenEaseComponent
	{
		#region Types
		internal enum TargetType
		{
			Slider,
			Scrollbar,
			ScrollRect
		}
		#endregion

		#region Inspector
		[SerializeField]
		private TargetType _target;

		[SerializeField]
		private Slider _slider;

		[SerializeField]
		private Scrollbar _scrollbar;

		[SerializeField]
		private ScrollRect _scrollRect;

		[SerializeField]
		private float _from;

		[SerializeField]
		private float _to;

		/// <summary>
		/// Read only for ScrollRect, which can scroll along either axis.
		/// </summary>
		[SerializeField]
		private RectTransform.Axis _axis;

		[SerializeField]
		private bool _enableFrom;

		[SerializeField]
		private bool _enableTo;
		#endregion

		#region Overrides
		public override UnityEngine.Object Target
		{
			get
			{
				switch (_target)
				{
					case TargetType.Slider:
						return _slider;
					case TargetType.Scrollbar:
						return _scrollbar;
					case TargetType.ScrollRect:
						return _scrollRect;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		protected override bool IsValid
		{
			get
			{
				switch (_target)
				{
					case TargetType.Slider:
						// A Unity object converts to false when it is unassigned or destroyed.
						return _slider;
					case TargetType.Scrollbar:
						return _scrollbar;
					case TargetType.ScrollRect:
						return _scrollRect;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		protected override void Reset()
		{
			// Probes for Slider, then Scrollbar, then ScrollRect on this object, and the first one
			// found sets _target. If none is found, _target keeps its previous value.
			if ((_slider = GetComponent<Slider>())) _target = TargetType.Slider;
			else if ((_scrollbar = GetComponent<Scrollbar>())) _target = TargetType.Scrollbar;
			else if ((_scrollRect = GetComponent<ScrollRect>())) _target = TargetType.ScrollRect;
		}

		protected override FlexiTween.Tweenable Build()
		{
			FlexiTween.EaseTweener tweener;
			// Both flags give an explicit from-to tween. With neither flag set, Build throws; this
			// happens on a new component, because both flags default to false.
			if (_enableFrom && _enableTo)
			{
				switch (_target)
				{
					case TargetType.Slider:
						tweener = FlexiTween.TweenProgress(_slider, _from, _to);
						break;
					case TargetType.Scrollbar:
						tweener = FlexiTween.TweenProgress(_scrollbar, _from, _to);
						break;
					case TargetType.ScrollRect:
						tweener = FlexiTween.TweenProgress(_scrollRect, _from, _to, _axis);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else if (_enableFrom)
			{
				switch (_target)
				{
					case TargetType.Slider:
						tweener = FlexiTween.TweenProgressFrom(_slider, _from);
						break;
					case TargetType.Scrollbar:
						tweener = FlexiTween.TweenProgressFrom(_scrollbar, _from);
						break;
					case TargetType.ScrollRect:
						tweener = FlexiTween.TweenProgressFrom(_scrollRect, _from, _axis);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else if (_enableTo)
			{
				switch (_target)
				{
					case TargetType.Slider:
						tweener = FlexiTween.TweenProgressTo(_slider, _to);
						break;
					case TargetType.Scrollbar:
						tweener = FlexiTween.TweenProgressTo(_scrollbar, _to);
						break;
					case TargetType.ScrollRect:
						tweener = FlexiTween.TweenProgressTo(_scrollRect, _to, _axis);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else throw new ArgumentException();

			return tweener.SetDuration(duration)
				.SetDelay(delay)
				.SetCurve(curve)
				.SetEase(ease)
				.SetIgnoreTimeScale(ignoreTimeScale)
				.SetInversed(inversed)
				.SetLoop(loop);
		}
		#endregion
	}
}

/*
 * Builds a path tween on one material slot of a Renderer. The inspector picks a material index, a
 * shader property name and a value kind, and only the array that matches that kind is passed to
 * the FlexiTween path call. IsValid gates the build. It checks the renderer, the slot and the
 * property, and it requires at least two values in the chosen array. Build then applies the
 * duration, delay, time-scale, inverse and loop settings held by the base component.
 */
using System;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
	[AddComponentMenu("FlexiTween/Tween Material Path")]
	public sealed class TweenMaterialPath : TweenComponent
	{
		#region Types
		/// <summary>
		/// Chooses which value array and which FlexiTween call Build uses. Offset and Scale both
		/// read Vector2 arrays but go to separate calls.
		/// </summary>
		internal enum PropertyType
		{
			Color,
			Float,
			Int,
			Vector,
			Offset,
			Scale,
			Texture
		}
		#endregion

		#region Inspector
		[SerializeField]
		private Renderer _target;

		[SerializeField]
		private int _index;

		[SerializeField]
		private string _property;

		[SerializeField]
		private PropertyType _type;

		[SerializeField]
		private Color[] _colors;

		[SerializeField]
		private float[] _floats;

		[SerializeField]
		private int[] _ints;

		[SerializeField]
		private Vector4[] _vectors;

		[SerializeField]
		private Vector2[] _offsets;

		[SerializeField]
		private Vector2[] _scales;

		[SerializeField]
		private Texture2D[] _textures;
		#endregion

		#region Overrides
		public override UnityEngine.Object Target
		{
			get { return _target; }
		}

		protected override bool IsValid
		{
			get
			{
				// The checks run in order: the renderer first, then the index bound, then the
				// slot, then the property. An index equal to the material count fails here; for
				// example, index 2 fails with two materials.
				if (!_target || _target.materials.Length <= _index || !_target.materials[_index] ||
				    !_target.materials[_index].HasProperty(_property)) return false;
				switch (_type)
				{
					case PropertyType.Color:
						// A path needs at least two points, so a single value or an empty array
						// makes the component invalid.
						return _colors.Length > 1;
					case PropertyType.Float:
						return _floats.Length > 1;
					case PropertyType.Int:
						return _ints.Length > 1;
					case PropertyType.Vector:
						return _vectors.Length > 1;
					case PropertyType.Offset:
						return _offsets.Length > 1;
					case PropertyType.Scale:
						return _scales.Length > 1;
					case PropertyType.Texture:
						return _textures.Length > 1;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		protected override void Reset()
		{
			_target = GetComponent<Renderer>();
		}

		protected override FlexiTween.Tweenable Build()
		{
			// Only the array selected by _type is read, so the other arrays are ignored even when
			// they are filled.
			FlexiTween.Tweener tweener;
			switch (_type)
			{
				case PropertyType.Color:
					tweener = FlexiTween.TweenColorPath(_target.materials[_index], _property, _colors);
					break;
				case PropertyType.Float:
					tweener = FlexiTween.TweenFloatPath(_target.materials[_index], _property, _floats);
					break;
				case PropertyType.Int:
					tweener = FlexiTween.TweenIntPath(_target.materials[_index], _property, _ints);
					break;
				case PropertyType.Vector:
					tweener = FlexiTween.TweenVectorPath(_target.materials[_index], _property, _vectors);
					break;
				case PropertyType.Offset:
					tweener = FlexiTween.TweenOffsetPath(_target.materials[_index], _property, _offsets);
					break;
				case PropertyType.Scale:
					tweener = FlexiTween.TweenScalePath(_target.materials[_index], _property, _scales);
					break;
				case PropertyType.Texture:
					// Textures use TweenTextures rather than a path call, but the result goes into
					// the same Tweener variable, so the same settings chain applies.
					tweener = FlexiTween.TweenTextures(_target.materials[_index], _property, _textures);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// No curve or ease is set here; only timing, time-scale, inverse and loop settings are
			// applied.
			return tweener
				.SetDuration(duration)
				.SetDelay(delay)
				.SetIgnoreTimeScale(ignoreTimeScale)
				.SetInversed(inversed)
				.SetLoop(loop);
		}
		#endregion
	}
}

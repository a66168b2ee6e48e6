/*
 * Animates one shader property on one material slot of a Renderer. The property name, the slot
 * index and a type selector decide which of six serialized ranges is read and which FlexiTween
 * factory receives the material. The enable flags choose between a full range and a single-ended
 * From or To tween, and the result gets the shared timing, direction and loop settings. IsValid
 * checks that the slot and the property exist before Tween plays.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Material")]
    public sealed class TweenMaterial : TweenEaseComponent
    {
        /// <summary>
        /// Selects both the FlexiTween factory family and the range field it reads; the other five
        /// ranges are ignored.
        /// </summary>
        internal enum PropertyType
        {
            Color,
            Float,
            Int,
            Vector,
            Offset,
            Scale
        }

        [SerializeField]
        private Renderer _target;
        /// <summary>
        /// Index into the renderer's materials array.
        /// </summary>
        [SerializeField]
        private int _index;
        /// <summary>
        /// Shader property name, checked with Material.HasProperty in IsValid.
        /// </summary>
        [SerializeField]
        private string _property;
        [SerializeField]
        private PropertyType _type;
        [SerializeField]
        private ColorRange _color;
        [SerializeField]
        private FloatRange _float;
        [SerializeField]
        private IntRange _int;
        [SerializeField]
        private Vector4Range _vector4;
        [SerializeField]
        private Vector2Range _offset;
        [SerializeField]
        private Vector2Range _scale;
        [SerializeField]
        private bool _enableFrom;
        [SerializeField]
        private bool _enableTo;

        public override Object Target => _target;

        /// <summary>
        /// Checks, in order, that the renderer is present, the slot index is within the array, that
        /// slot holds a material, and the material has the property. Renderer.materials returns
        /// this renderer's own material instances, so the tween edits those copies rather than the
        /// shared asset.
        /// </summary>
        protected override bool IsValid => _target && _target.materials.Length > _index && _target.materials[_index] && _target.materials[_index].HasProperty(_property);

        protected override void Reset()
        {
            // Only the renderer is picked up; the property, index and ranges stay as they were.
            _target = GetComponent<Renderer>();
        }

        protected override Tweenable Build()
        {
            Tweener tweener;

            // With both flags set, a full range is taken from the matching field. Example: _type
            // Float with from 0 and to 1 calls TweenFloat on the slot's material for _property
            // from 0 to 1.
            if (_enableFrom && _enableTo)
            {
                switch (_type)
                {
                    case PropertyType.Color:
                        tweener = FlexiTween.TweenColor(_target.materials[_index], _property, _color.from, _color.to);
                        break;
                    case PropertyType.Float:
                        tweener = FlexiTween.TweenFloat(_target.materials[_index], _property, _float.from, _float.to);
                        break;
                    case PropertyType.Int:
                        tweener = FlexiTween.TweenInt(_target.materials[_index], _property, _int.from, _int.to);
                        break;
                    case PropertyType.Vector:
                        tweener = FlexiTween.TweenVector(_target.materials[_index], _property, _vector4.from, _vector4.to);
                        break;
                    case PropertyType.Offset:
                        tweener = FlexiTween.TweenOffset(_target.materials[_index], _property, _offset.from, _offset.to);
                        break;
                    case PropertyType.Scale:
                        tweener = FlexiTween.TweenScale(_target.materials[_index], _property, _scale.from, _scale.to);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (_enableFrom)
            {
                // Only the start value is given; each From factory receives the material and
                // property together with that single value.
                switch (_type)
                {
                    case PropertyType.Color:
                        tweener = FlexiTween.TweenColorFrom(_target.materials[_index], _property, _color.from);
                        break;
                    case PropertyType.Float:
                        tweener = FlexiTween.TweenFloatFrom(_target.materials[_index], _property, _float.from);
                        break;
                    case PropertyType.Int:
                        tweener = FlexiTween.TweenIntFrom(_target.materials[_index], _property, _int.from);
                        break;
                    case PropertyType.Vector:
                        tweener = FlexiTween.TweenVectorFrom(_target.materials[_index], _property, _vector4.from);
                        break;
                    case PropertyType.Offset:
                        tweener = FlexiTween.TweenOffsetFrom(_target.materials[_index], _property, _offset.from);
                        break;
                    case PropertyType.Scale:
                        tweener = FlexiTween.TweenScaleFrom(_target.materials[_index], _property, _scale.from);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (_enableTo)
            {
                // Only the end value is given, taken from the to side of the chosen range.
                // Example: _type Color with only _enableTo calls TweenColorTo with _color.to.
                switch (_type)
                {
                    case PropertyType.Color:
                        tweener = FlexiTween.TweenColorTo(_target.materials[_index], _property, _color.to);
                        break;
                    case PropertyType.Float:
                        tweener = FlexiTween.TweenFloatTo(_target.materials[_index], _property, _float.to);
                        break;
                    case PropertyType.Int:
                        tweener = FlexiTween.TweenIntTo(_target.materials[_index], _property, _int.to);
                        break;
                    case PropertyType.Vector:
                        tweener = FlexiTween.TweenVectorTo(_target.materials[_index], _property, _vector4.to);
                        break;
                    case PropertyType.Offset:
                        tweener = FlexiTween.TweenOffsetTo(_target.materials[_index], _property, _offset.to);
                        break;
                    case PropertyType.Scale:
                        tweener = FlexiTween.TweenScaleTo(_target.materials[_index], _property, _scale.to);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // With no endpoint enabled there is nothing to tween, so building fails here, on
                // the first Tweenable read or on Rebuild.
                throw new ArgumentException();
            }

            // Applies duration, delay, time-scale, direction and loop; the inherited ease and
            // curve values are not passed on here.
            return tweener
                  .SetDuration(duration)
                  .SetDelay(delay)
                  .SetIgnoreTimeScale(ignoreTimeScale)
                  .SetInversed(inversed)
                  .SetLoop(loop);
        }
    }
}

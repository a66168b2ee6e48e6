/*
 * Animates a field found by reflection on a target component. It chooses an interpolation by the
 * field's type and writes each interpolated value back with FieldInfo.SetValue. The member, the
 * component and the value ranges come from the TweenMember base; Build only maps the normalised
 * progress onto the matching range.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Tween Field")]
    public sealed class TweenField : TweenMember
    {
        protected override Tweenable Build()
        {
            Action<float> update;
            // The member is cast to FieldInfo, matching the Field member kind this class reports.
            var field = (FieldInfo)Member;
            if (field.FieldType == typeof(int))
            {
                // Range endpoints are copied into locals, so edits to the ranges after building
                // take effect only after Rebuild.
                var from = intRange.from;
                var to = intRange.to;
                // The unclamped lerp lets overshooting eases go past the ends, and the result is
                // rounded up. Example: from 0 to 10 at progress 0.25 gives 2.5, which is stored as
                // 3.
                update = value => field.SetValue(component, Mathf.CeilToInt(Mathf.LerpUnclamped(from, to, value)));
            }
            else if (field.FieldType == typeof(float))
            {
                var from = floatRange.from;
                var to = floatRange.to;
                update = value => field.SetValue(component, Mathf.LerpUnclamped(from, to, value));
            }
            else if (field.FieldType == typeof(Vector3))
            {
                var from = vector3Range.from;
                var to = vector3Range.to;
                update = value => field.SetValue(component, Vector3.LerpUnclamped(from, to, value));
            }
            else if (field.FieldType == typeof(Quaternion))
            {
                // Quaternion fields reuse the Vector3 range as Euler angles, converted once here
                // and then slerped between.
                var fromQ = Quaternion.Euler(vector3Range.from);
                var toQ = Quaternion.Euler(vector3Range.to);
                update = value => field.SetValue(component, Quaternion.SlerpUnclamped(fromQ, toQ, value));
            }
            else if (field.FieldType == typeof(Color))
            {
                var from = colorRange.from;
                var to = colorRange.to;
                update = value => field.SetValue(component, Color.LerpUnclamped(from, to, value));
            }
            else if (field.FieldType == typeof(Vector2))
            {
                var from = vector2Range.from;
                var to = vector2Range.to;
                update = value => field.SetValue(component, Vector2.LerpUnclamped(from, to, value));
            }
            else
            {
                // Any other field type, such as double or Vector4, is rejected.
                throw new NotSupportedException();
            }

            // A bare EaseTweener drives everything through its update callback, which receives the
            // progress value.
            return new EaseTweener()
                  .AddUpdate((tweenable, value) => update(value))
                  .SetDuration(duration).SetDelay(delay).SetCurve(curve).SetEase(ease)
                  .SetIgnoreTimeScale(ignoreTimeScale)
                  .SetInversed(inversed)
                  .SetLoop(loop);
        }

        protected override MemberTypes Type => MemberTypes.Field;
    }
}

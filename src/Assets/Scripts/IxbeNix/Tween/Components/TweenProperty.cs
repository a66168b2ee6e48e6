/*
 * Tweens a property on the target component by calling its setter with a value interpolated
 * between the range that matches the property type. Build gets the setter, including a non-public
 * one, and binds it to the component as an Action delegate. It then tests the delegate type to
 * choose a converter, and the EaseTweener feeds each eased step through it.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
	[AddComponentMenu("FlexiTween/Tween Property")]
	public sealed class TweenProperty : TweenMember
	{
		protected override FlexiTween.Tweenable Build()
		{
			Action<float> update;
			var property = (PropertyInfo) Member;
			MethodInfo method = property.GetSetMethod(true);
			// A setter takes one parameter of the property type, so this yields Action<T> for that
			// type.
			Type type = Expression.GetActionType(method.GetParameters().Select(p => p.ParameterType).ToArray());
			Delegate @delegate = Delegate.CreateDelegate(type, component, method, false);
			if (@delegate == null) throw new NotSupportedException();

			if (@delegate is Action)
			{
				var setter = (Action) @delegate;
				update = value => setter.Invoke();
			}
			else if (@delegate is Action<int>)
			{
				var setter = (Action<int>) @delegate;
				int from = intRange.from;
				int to = intRange.to;
				// The value is rounded up. From 0 to 5 at progress 0.5 gives 2.5, which is set as
				// 3.
				update = value => setter.Invoke(Mathf.CeilToInt(Mathf.LerpUnclamped(from, to, value)));
			}
			else if (@delegate is Action<float>)
			{
				var setter = (Action<float>) @delegate;
				float from = floatRange.from;
				float to = floatRange.to;
				update = value => setter.Invoke(Mathf.LerpUnclamped(from, to, value));
			}
			else if (@delegate is Action<Vector3>)
			{
				var setter = (Action<Vector3>) @delegate;
				Vector3 from = vector3Range.from;
				Vector3 to = vector3Range.to;
				update = value => setter.Invoke(Vector3.LerpUnclamped(from, to, value));
			}
			else if (@delegate is Action<Quaternion>)
			{
				var setter = (Action<Quaternion>) @delegate;
				// Rotation endpoints are built once from the Euler angles in vector3Range and
				// blended with an unclamped slerp.
				Quaternion from = Quaternion.Euler(vector3Range.from);
				Quaternion to = Quaternion.Euler(vector3Range.to);
				update = value => setter.Invoke(Quaternion.SlerpUnclamped(from, to, value));
			}
			else if (@delegate is Action<Color>)
			{
				var setter = (Action<Color>) @delegate;
				Color from = colorRange.from;
				Color to = colorRange.to;
				update = value => setter.Invoke(Color.LerpUnclamped(from, to, value));
			}
			else if (@delegate is Action<Vector2>)
			{
				var setter = (Action<Vector2>) @delegate;
				Vector2 from = vector2Range.from;
				Vector2 to = vector2Range.to;
				update = value => setter.Invoke(Vector2.LerpUnclamped(from, to, value));
			}
			else
			{
				throw new NotSupportedException();
			}

			// Each step passes the eased value into update, and the tweener takes the same timing
			// and easing settings as the other ease components.
			return new FlexiTween.EaseTweener()
				.AddUpdate((tweenable, value) => update(value))
				.SetDuration(duration)
				.SetDelay(delay)
				.SetCurve(curve)
				.SetEase(ease)
				.SetIgnoreTimeScale(ignoreTimeScale)
				.SetInversed(inversed)
				.SetLoop(loop);
		}
		protected override MemberTypes Type
		{
			get { return MemberTypes.Property; }
		}
	}
}

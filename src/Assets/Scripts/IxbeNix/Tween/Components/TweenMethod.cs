/*
 * Tweens by calling a one-argument method on the target component at each step. The argument is
 * interpolated between the range field that matches the parameter type. Build wraps the resolved
 * MethodInfo in an Action or Func delegate bound to the component and picks a converter by the
 * first generic argument. The EaseTweener then feeds eased progress into that converter. Int,
 * float, Vector2, Vector3, Color and Quaternion parameters are handled, and Quaternion endpoints
 * come from the Euler angles in vector3Range.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
	[AddComponentMenu("FlexiTween/Tween Method")]
	public sealed class TweenMethod : TweenMember
	{
		protected override FlexiTween.Tweenable Build()
		{
			Action<float> update;
			var method = (MethodInfo) Member;
			Type type;
			if (method.ReturnType == typeof(void))
			{
				// Void methods map to an Action type and others to a Func type whose last argument
				// is the return type, so the delegate type mirrors the method signature.
				type = Expression.GetActionType(method.GetParameters().Select(p => p.ParameterType).ToArray());
			}
			else
			{
				// ReSharper disable once CoVariantArrayConversion
				type = Expression.GetFuncType(method.GetParameters().Select(p => p.ParameterType).Concat(new[] {method.ReturnType}).ToArray());
			}

			// With throwOnBindFailure false, a method that cannot bind yields null, which becomes
			// NotSupportedException.
			Delegate @delegate = Delegate.CreateDelegate(type, component, method, false);
			if (@delegate == null) throw new NotSupportedException();

			Type[] types = type.GetGenericArguments();
			// Action<T> has one generic argument and Func<T, TResult> has two. Combined with the
			// parameter count check, only methods that take exactly one argument pass, whether
			// they return void or a value.
			if (types.Length > 2 || types.Length < 1 || method.GetParameters().Length != 1) throw new NotSupportedException();
			if (types.Length == 1)
			{
				if (types[0] == typeof(int))
				{
					var action = (Action<int>) @delegate;
					int from = intRange.from;
					int to = intRange.to;
					// The lerped value is rounded up. From 0 to 10 at progress 0.25 gives 2.5,
					// which is sent as 3. Unclamped lerp lets eased values outside 0..1 overshoot
					// the range.
					update = value => action.Invoke(Mathf.CeilToInt(Mathf.LerpUnclamped(from, to, value)));
				}
				else if (types[0] == typeof(float))
				{
					var action = (Action<float>) @delegate;
					float from = floatRange.from;
					float to = floatRange.to;
					update = value => action.Invoke(Mathf.LerpUnclamped(from, to, value));
				}
				else if (types[0] == typeof(Vector3))
				{
					var action = (Action<Vector3>) @delegate;
					Vector3 from = vector3Range.from;
					Vector3 to = vector3Range.to;
					update = value => action.Invoke(Vector3.LerpUnclamped(from, to, value));
				}
				else if (types[0] == typeof(Quaternion))
				{
					var action = (Action<Quaternion>) @delegate;
					// Both rotations are built once from Euler angles when Build runs;
					// SlerpUnclamped then blends them at each step.
					Quaternion from = Quaternion.Euler(vector3Range.from);
					Quaternion to = Quaternion.Euler(vector3Range.to);
					update = value => action.Invoke(Quaternion.SlerpUnclamped(from, to, value));
				}
				else if (types[0] == typeof(Color))
				{
					Color from = colorRange.from;
					Color to = colorRange.to;
					var action = (Action<Color>) @delegate;
					update = value => action.Invoke(Color.LerpUnclamped(from, to, value));
				}
				else if (types[0] == typeof(Vector2))
				{
					Vector2 from = vector2Range.from;
					Vector2 to = vector2Range.to;
					var action = (Action<Vector2>) @delegate;
					update = value => action.Invoke(Vector2.LerpUnclamped(from, to, value));
				}
				else
				{
					throw new NotSupportedException();
				}
			}
			else
			{
				// A Func delegate cannot be cast to Action<T>, so this branch invokes through
				// DynamicInvoke with the boxed value and discards the return value.
				if (types[0] == typeof(int))
				{
					int from = intRange.from;
					int to = intRange.to;
					update = value => @delegate.DynamicInvoke(Mathf.CeilToInt(Mathf.LerpUnclamped(from, to, value)));
				}
				else if (types[0] == typeof(float))
				{
					float from = floatRange.from;
					float to = floatRange.to;
					update = value => @delegate.DynamicInvoke(Mathf.LerpUnclamped(from, to, value));
				}
				else if (types[0] == typeof(Vector3))
				{
					Vector3 from = vector3Range.from;
					Vector3 to = vector3Range.to;
					update = value => @delegate.DynamicInvoke(Vector3.LerpUnclamped(from, to, value));
				}
				else if (types[0] == typeof(Quaternion))
				{
					Quaternion from = Quaternion.Euler(vector3Range.from);
					Quaternion to = Quaternion.Euler(vector3Range.to);
					update = value => @delegate.DynamicInvoke(Quaternion.SlerpUnclamped(from, to, value));
				}
				else if (types[0] == typeof(Color))
				{
					Color from = colorRange.from;
					Color to = colorRange.to;
					update = value => @delegate.DynamicInvoke(Color.LerpUnclamped(from, to, value));
				}
				else if (types[0] == typeof(Vector2))
				{
					Vector2 from = vector2Range.from;
					Vector2 to = vector2Range.to;
					update = value => @delegate.DynamicInvoke(Vector2.LerpUnclamped(from, to, value));
				}
				else
				{
					throw new NotSupportedException();
				}
			}

			// Each step passes the eased value into update; the tweenable argument is not used.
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
			get { return MemberTypes.Method; }
		}
	}
}

/*
 * Sets a public instance property on the chosen component to one serialized value. Build looks up
 * the property and compiles a setter delegate from an expression tree. It then registers a closure
 * over the target and the value read at build time as the Runner's update.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Run Property")]
    public sealed class RunProperty : RunMember
    {
        [SerializeField]
        private ValueObject _value;

        protected override bool IsValid
        {
            get { return component && !string.IsNullOrEmpty(member); }
        }

        protected override Runner Build()
        {
            var handler = GetHandler();
            return new Runner().AddUpdate(delegate { handler(); });
        }

        private Action GetHandler()
        {
            var flags = BindingFlags.Instance | BindingFlags.Public;
            // Only public instance properties are found here, unlike RunMethod, which also
            // searches static members.
            var property = component.GetType().GetProperty(member, flags);

            // GetSetMethod() without arguments returns only a public setter, so a property with a
            // non-public setter is rejected as well.
            if (property == null || property.GetSetMethod() == null)
            {
                throw new ArgumentException();
            }

            var setMethod = property.GetSetMethod();

            // The value is boxed once at build time, so later inspector edits need a new Build.
            var value = _value.Value;
            var target = component;
            var targetParameter = Expression.Parameter(typeof(object), "target");
            var valueParameter = Expression.Parameter(typeof(object), "value");
            // Casts target to the setter's declaring type and the boxed value to the property
            // type, then calls the setter.
            var call = Expression.Call(Expression.Convert(targetParameter, setMethod.DeclaringType), setMethod, Expression.Convert(valueParameter, property.PropertyType));
            var @delegate = Expression.Lambda<Action<object, object>>(call, targetParameter, valueParameter).Compile();

            return () => @delegate(target, value);
        }
    }
}

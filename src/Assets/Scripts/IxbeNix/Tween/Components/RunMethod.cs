/*
 * Calls a named method on the chosen component with serialized argument values. Build resolves the
 * method once and compiles an expression-tree delegate that unpacks an object array into typed
 * arguments. It then registers a closure over the resolved target and values as the Runner's
 * update.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
    [AddComponentMenu("FlexiTween/Run Method")]
    public sealed class RunMethod : RunMember
    {
        [SerializeField]
        private string _signature;

        [SerializeField]
        private ValueObject[] _parameters;

        protected override bool IsValid
        {
            get { return component && !string.IsNullOrEmpty(member) && !string.IsNullOrEmpty(_signature); }
        }
        protected override Runner Build()
        {
            // Resolution and compilation happen here, once per Build, not on every update.
            var handler = GetHandler();
            return new Runner().AddUpdate(delegate { handler(); });
        }

        private Action GetHandler()
        {
            var flags = BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static;

            MethodInfo method;

            try
            {
                // GetMethod throws AmbiguousMatchException when the name is overloaded. With a
                // single match, _signature is not compared.
                method = component.GetType().GetMethod(member, flags);
            }
            catch (AmbiguousMatchException)
            {
                // Among the overloads, the one whose GetSignature string equals _signature is
                // used.
                method = component.GetType().GetMethods(flags).FirstOrDefault(m => m.Name == member && GetSignature(m) == _signature);
            }

            if (method == null)
            {
                throw new ArgumentException();
            }

            var parameterInfos = method.GetParameters();
            // Argument values are read once, so edits to _parameters made after Build are not seen
            // by the returned handler.
            var values = _parameters.Select(p => p.Value).ToArray();

            var target = component;
            var targetParameter = Expression.Parameter(typeof(object), "target");
            var parametersParameter = Expression.Parameter(typeof(object[]), "parameters");

            // Each parameter i becomes (ParameterType)parameters[i], which unboxes value types and
            // casts references; _parameters is matched by position.
            var arguments = parameterInfos.Select((arg, index) => Expression.Convert(Expression.ArrayIndex(parametersParameter, Expression.Constant(index)), arg.ParameterType)).Cast<Expression>();
            // Static methods get a null instance; instance methods cast target to the declaring
            // type.
            var call = Expression.Call(method.IsStatic ? null : Expression.Convert(targetParameter, method.DeclaringType), method, arguments);
            var @delegate = Expression.Lambda<Action<object, object[]>>(call, targetParameter, parametersParameter).Compile();

            return () => @delegate(target, values);
        }
    }
}

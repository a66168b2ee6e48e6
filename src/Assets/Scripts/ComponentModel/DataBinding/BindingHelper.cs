/*
 * Builds, by reflection, the bindings between a context provider and its view model. Properties
 * marked BindingPropertyAttribute become property groups linking a view-model path to the
 * provider's own property. Methods marked BindingCallbackAttribute become callback groups watching
 * a view-model path. Each path segment becomes getter and setter delegates compiled from
 * expression trees, and nested segments read through their parent binding. GetBindings returns
 * every group sorted by priority, highest first, and throws ArgumentException for bad targets,
 * paths, types or signatures while it collects them.
 */
using Ixvalin.ComponentModel.Observable;
using JetBrains.Annotations;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingHelper is deprecated", true)]
    public static class BindingHelper
    {
        #region Reflection Delegates
        /// <summary>
        /// Casts the object target to the declaring type and the value to the property type,
        /// unboxing value types, so later writes run as a compiled delegate rather than through
        /// PropertyInfo.SetValue.
        /// </summary>
        private static Action<object, object> MakeSetterDelegate(PropertyInfo property)
        {
            MethodInfo setter = property.GetSetMethod();
            ParameterExpression target = Expression.Parameter(typeof(object), "target");
            ParameterExpression value = Expression.Parameter(typeof(object), "value");
            MethodCallExpression call = Expression.Call(Expression.Convert(target, property.DeclaringType),
                setter,
                Expression.Convert(value, property.PropertyType));
            LambdaExpression lambda = Expression.Lambda<Action<object, object>>(call, target, value);
            return (Action<object, object>)lambda.Compile();
        }

        /// <summary>
        /// The result is boxed to object, so value types reach BindingProperty as boxes and are
        /// compared there by Equals.
        /// </summary>
        private static Func<object, object> MakeGetterDelegate(PropertyInfo property)
        {
            MethodInfo getter = property.GetGetMethod();
            ParameterExpression target = Expression.Parameter(typeof(object), "target");
            MethodCallExpression call = Expression.Call(Expression.Convert(target, property.DeclaringType), getter);
            UnaryExpression convert = Expression.Convert(call, typeof(object));
            LambdaExpression lambda = Expression.Lambda<Func<object, object>>(convert, target);
            return (Func<object, object>)lambda.Compile();
        }

        /// <summary>
        /// Used only for methods already checked to return void and take no parameters.
        /// </summary>
        private static Action<object> MakeMethodDelegate(MethodInfo method)
        {
            ParameterExpression target = Expression.Parameter(typeof(object), "target");
            MethodCallExpression call = Expression.Call(Expression.Convert(target, method.DeclaringType), method);
            LambdaExpression lambda = Expression.Lambda<Action<object>>(call, target);
            return (Action<object>)lambda.Compile();
        }

        /// <summary>
        /// Assumes exactly two parameters; BuildCallbackWithParameters checks this before calling.
        /// </summary>
        private static Action<object, object, object> MakeMethodWithParametersDelegate(MethodInfo method)
        {
            var parameterInfos = method.GetParameters();
            ParameterExpression target = Expression.Parameter(typeof(object), "target");
            ParameterExpression oldValue = Expression.Parameter(typeof(object), "oldValue");
            ParameterExpression newValue = Expression.Parameter(typeof(object), "newValue");
            MethodCallExpression call = Expression.Call(Expression.Convert(target, method.DeclaringType),
                method,
                Expression.Convert(oldValue, parameterInfos[0].ParameterType),
                Expression.Convert(newValue, parameterInfos[1].ParameterType));
            LambdaExpression lambda = Expression.Lambda<Action<object, object, object>>(call, target, oldValue, newValue);
            return (Action<object, object, object>)lambda.Compile();
        }
        #endregion

        #region Build BindingProperty / BindingCallback
        [CanBeNull]
        private static BindingProperty BuildProperty(object target, PropertyInfo property)
        {
            var getter = MakeGetterDelegate(property);
            var setter = MakeSetterDelegate(property);
            return new BindingProperty(property.Name, property.PropertyType,
                () => getter(target),
                value => setter(target, value));
        }

        [CanBeNull]
        private static BindingProperty BuildNestedProperty(BindingProperty binding, PropertyInfo property)
        {
            var getter = MakeGetterDelegate(property);
            var setter = MakeSetterDelegate(property);
            // When the parent value is null, reads return this fallback, for example 0 for an int
            // or null for a reference type, and writes are dropped.
            var fallback = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
            return new BindingProperty(property.Name, property.PropertyType,
                () => binding.Value == null ? fallback : getter(binding.Value),
                value => { if (binding.Value != null) setter(binding.Value, value); });
        }

        [CanBeNull]
        private static BindingProperty BuildProperty<T>(T target, string fullpath) where T : class
        {
            if (string.IsNullOrEmpty(fullpath))
            {
                return null;
            }
            Type type = typeof(T);
            BindingProperty binding = null;
            string[] paths = fullpath.Split('.');
            foreach (string path in paths)
            {
                // GetProperty matches public properties by exact, case-sensitive name.
                PropertyInfo property = type.GetProperty(path);
                if (property == null || property.GetGetMethod() == null || property.GetSetMethod() == null)
                {
                    return null;
                }
                binding = binding == null ? BuildProperty(target, property) : BuildNestedProperty(binding, property);
                type = property.PropertyType;
            }
            return binding;
        }

        [CanBeNull]
        private static BindingCallback BuildCallback(object target, MethodInfo method)
        {
            // Only parameterless methods qualify here; two-parameter methods go through
            // BuildCallbackWithParameters.
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length != 0)
            {
                return null;
            }
            Action<object> call = MakeMethodDelegate(method);
            return new BindingCallback(method.Name, () => call(target));
        }

        [CanBeNull]
        private static BindingCallbackWithParameters BuildCallbackWithParameters(object target, MethodInfo method, Type type)
        {
            ParameterInfo[] parameters = method.GetParameters();
            // Both parameters must have exactly the bound property's type; for an int property,
            // (int, int) passes while (object, object) or (int, long) is rejected.
            if (parameters.Length != 2 || parameters[0].ParameterType != parameters[1].ParameterType || type != parameters[0].ParameterType)
            {
                return null;
            }
            Action<object, object, object> call = MakeMethodWithParametersDelegate(method);
            return new BindingCallbackWithParameters(method.Name, (oldValue, newValue) => call(target, oldValue, newValue));
        }
        #endregion

        #region Build BindingGroup
        /// <summary>
        /// Lazy iterator: validation and exceptions happen only while the result is enumerated,
        /// which GetBindings does through ToArray.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<BindingGroup> GetBindingPropertyGroups<TViewModel>(IContextProvider<TViewModel> provider)
            where TViewModel : ViewModel
        {
            var type = provider.GetType();
            // Only public properties of the provider's runtime type are considered.
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                if (!Attribute.IsDefined(property, typeof(BindingPropertyAttribute)))
                {
                    continue;
                }
                if (property.GetGetMethod() == null || property.GetSetMethod() == null)
                {
                    throw new ArgumentException("Invalid binding target(getter and setter need to be public): " + property.Name);
                }
                var attribute = (BindingPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(BindingPropertyAttribute));
                var target = BuildProperty(provider, property);
                if (target == null)
                {
                    throw new ArgumentException("Invalid binding target(getter and setter need to be public): " + property.Name);
                }
                // The source path is resolved against the provider's Context object, captured as
                // it is now.
                var source = BuildProperty(provider.Context, attribute.Path);
                if (source == null)
                {
                    throw new ArgumentException("Invalid binding path(property should exist; getter and setter need to be public): " + attribute.Path);
                }
                // Types must match exactly, with no conversion, so an int source cannot bind to a
                // float target.
                if (source.Type != target.Type)
                {
                    throw new ArgumentException("Target and source type mismatch: source: " + source.Name + " target: " + target.Name);
                }
                yield return new BindingPropertyGroup(source, target, attribute.Mode, attribute.Priority);
            }
        }

        private static System.Collections.Generic.IEnumerable<BindingGroup> GetBindingCallbackGroups<TViewModel>(IContextProvider<TViewModel> provider)
            where TViewModel : ViewModel
        {
            var type = provider.GetType();
            // Public methods, inherited ones included, are scanned; non-public methods are never
            // bound.
            MethodInfo[] methods = type.GetMethods();
            foreach (MethodInfo method in methods)
            {
                if (!Attribute.IsDefined(method, typeof(BindingCallbackAttribute)))
                {
                    continue;
                }
                // Generic, abstract, static and non-void methods are rejected with an exception
                // rather than skipped.
                if (method.IsGenericMethod || method.IsAbstract || method.IsConstructor || method.IsStatic || method.ReturnType != typeof(void))
                {
                    throw new ArgumentException("Invalid callback method: " + method.Name);
                }
                var attribute = (BindingCallbackAttribute)Attribute.GetCustomAttribute(method, typeof(BindingCallbackAttribute));
                var property = BuildProperty(provider.Context, attribute.Path);
                if (property == null)
                {
                    throw new ArgumentException("Invalid binding path(property should exist; getter and setter need to be public): " + attribute.Path);
                }
                var parameterInfos = method.GetParameters();
                // Chooses the callback shape by parameter count: zero gives a plain callback, two
                // give an old/new callback, and any other count throws.
                if (parameterInfos.Length == 0)
                {
                    var callback = BuildCallback(provider, method);
                    if (callback == null)
                    {
                        throw new ArgumentException("Invalid callback method: " + method.Name);
                    }
                    yield return new BindingCallbackGroup(property, callback, attribute.Priority);
                }
                else if (parameterInfos.Length == 2)
                {
                    var callback = BuildCallbackWithParameters(provider, method, property.Type);
                    if (callback == null)
                    {
                        throw new ArgumentException("Invalid callback method: " + method.Name);
                    }
                    yield return new BindingCallbackWithParametersGroup(property, callback, attribute.Priority);
                }
                else
                {
                    throw new ArgumentException("Invalid callback method: " + method.Name);
                }
            }
        }
        #endregion

        public static Bindings GetBindings<TViewModel>(this IContextProvider<TViewModel> provider)
            where TViewModel : ViewModel
        {
            // Both sequences are lazy; nothing is checked or built until ToArray below.
            var bindingPropertyGroups = GetBindingPropertyGroups(provider);
            var bindingCallbackGroups = GetBindingCallbackGroups(provider);
            // Callback groups are placed first, and OrderByDescending keeps input order on ties,
            // so at equal priority callbacks run before property groups, each in the order
            // reflection returned them.
            return new Bindings(bindingCallbackGroups.Concat(bindingPropertyGroups)
                .OrderByDescending(binding => binding.Priority)
                .ToArray());
        }
    }
}

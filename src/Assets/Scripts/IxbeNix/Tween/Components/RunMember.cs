/*
 * Base for components that act on a member of a chosen component by name; component and member are
 * both serialized. ValueObject holds one value edited in the inspector, and its type tag picks
 * which field Value returns. The static Check overloads filter reflected methods, properties and
 * fields down to those whose types match SupportedTypes. GetSignature builds the string that
 * RunMethod stores to tell overloads apart.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components
{
    public abstract class RunMember : RunComponent
    {
        /// <summary>
        /// Enum values are kept in the integer slot, and Quaternion values as Euler angles in the
        /// vector3 slot, so neither has a field of its own.
        /// </summary>
        public enum ValueType
        {
            Integer,
            Boolean,
            Float,
            String,
            Color,
            ObjectReference,
            Vector2,
            Vector3,
            Vector4,
            Rect,
            AnimationCurve,
            Bounds,
            Gradient,
            Quaternion,
            LayerMask,
            Enum,
        }

        /// <summary>
        /// Matched with IsAssignableFrom, so the Object and Enum entries admit any
        /// UnityEngine.Object subclass and any enum type, not only those exact types.
        /// </summary>
        private static readonly Type[] SupportedTypes = {
            typeof(string), typeof(int), typeof(bool), typeof(float),
            typeof(Color), typeof(Object),
            typeof(Vector2),
            typeof(Vector3),
            typeof(Vector4), typeof(Rect),
            typeof(Quaternion), typeof(AnimationCurve), typeof(Bounds), typeof(Gradient), typeof(LayerMask), typeof(Enum),
        };

        [Serializable]
        public sealed class ValueObject
        {
            public ValueType type;
            public string name;
            public int @int;
            public bool @bool;
            public float @float;
            public Color color;
            public Object @object;
            public string @string;
            public Vector2 vector2;
            public Vector3 vector3;
            public Vector4 vector4;
            public Rect rect;
            public AnimationCurve curve;
            public Bounds bounds;
            public Gradient gradient;
            public LayerMask layer;

            public object Value
            {
                get
                {
                    switch (type)
                    {
                        case ValueType.Integer:
                        case ValueType.Enum:
                            return @int;
                        case ValueType.Boolean:
                            return @bool;
                        case ValueType.Float:
                            return @float;
                        case ValueType.String:
                            return @string;
                        case ValueType.Color:
                            return color;
                        case ValueType.ObjectReference:
                            return @object;
                        case ValueType.Vector2:
                            return vector2;
                        case ValueType.Vector3:
                            return vector3;
                        case ValueType.Vector4:
                            return vector4;
                        case ValueType.Rect:
                            return rect;
                        case ValueType.AnimationCurve:
                            return curve;
                        case ValueType.Bounds:
                            return bounds;
                        case ValueType.Gradient:
                            return gradient;
                        case ValueType.LayerMask:
                            return layer;
                        case ValueType.Quaternion:
                            return Quaternion.Euler(vector3);
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        [SerializeField]
        protected Component component;

        [SerializeField]
        protected string member;

        public sealed override Object Target
        {
            get { return component; }
        }

        protected sealed override void Reset()
        {
            // GetComponent<Component> returns the first component found on this GameObject.
            component = GetComponent<Component>();
        }

        /// <summary>
        /// A method passes only if every parameter type is supported, and a method with no
        /// parameters passes because All is true on an empty sequence. Compiler-generated,
        /// obsolete, special-name (such as property accessors and operators), generic and abstract
        /// methods are rejected.
        /// </summary>
        internal static bool Check(MethodInfo method)
        {
            return
                !Attribute.IsDefined(method, typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)) &&
                !Attribute.IsDefined(method, typeof(ObsoleteAttribute)) &&
                !method.IsSpecialName &&
                !method.IsGenericMethod &&
                !method.IsAbstract &&
                method.GetParameters().All(parameter => SupportedTypes.Any(t => t.IsAssignableFrom(parameter.ParameterType)));
        }

        /// <summary>
        /// The property must be both readable and writable, and its type must be supported.
        /// </summary>
        internal static bool Check(PropertyInfo property)
        {
            return
                property.CanWrite &&
                !Attribute.IsDefined(property, typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)) &&
                !Attribute.IsDefined(property, typeof(ObsoleteAttribute)) &&
                !property.IsSpecialName &&
                property.CanWrite &&
                property.CanRead &&
                SupportedTypes.Any(t => t.IsAssignableFrom(property.PropertyType));
        }

        /// <summary>
        /// Readonly fields are rejected through IsInitOnly, so only assignable fields remain.
        /// </summary>
        internal static bool Check(FieldInfo field)
        {
            return
                !Attribute.IsDefined(field, typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)) &&
                !Attribute.IsDefined(field, typeof(ObsoleteAttribute)) &&
                !field.IsSpecialName &&
                !field.IsInitOnly &&
                SupportedTypes.Any(t => t.IsAssignableFrom(field.FieldType));
        }

		/// <summary>
		/// Builds a readable label: Foo(int a, string b) gives "Foo(Int32 a, String b)". The
		/// Aggregate seeded with an empty string adds no separator before the first parameter.
		/// </summary>
		internal static string GetDisplaySignature(MethodInfo method)
		{
			return string.Format("{0}({1})", method.Name, method.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name).Aggregate(string.Empty, (a, b) => string.IsNullOrEmpty(a) ? b : a + ", " + b));
		}

		/// <summary>
		/// Joins the full parameter type names with "+" after a colon, so Foo(int a, string b)
		/// gives "Foo:System.Int32+System.String". For a parameterless method the trailing colon is
		/// trimmed, leaving "Foo". RunMethod compares this string with its stored signature to pick
		/// an overload.
		/// </summary>
		internal static string GetSignature(MethodInfo method)
		{
			return string.Format("{0}:{1}", method.Name, method.GetParameters().Select(p => p.ParameterType.FullName).Aggregate(string.Empty, (a, b) => string.IsNullOrEmpty(a) ? b : a + "+" + b)).TrimEnd(':');
		}
    }
}

/*
 * Defines serializable from/to pairs and an abstract base for components that tween a field,
 * method or property named on another component. Each subclass reports its member kind through
 * Type. Member resolves the name by reflection on first use and caches the result. The range
 * fields supply the endpoints for whichever value type that member takes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace IxbeNix.Tween.Components
{
	/// <summary>
	/// Holds the two endpoints that subclasses interpolate between. The concrete classes below
	/// close T for int, float, Vector2, Vector3, Vector4 and Color.
	/// </summary>
	[Serializable]
	public abstract class ValueRange<T>
	{
		public T from;
		public T to;
	}

	[Serializable]
	public sealed class IntRange : ValueRange<int>
	{
	}

	[Serializable]
	public sealed class FloatRange : ValueRange<float>
	{
	}

	[Serializable]
	public sealed class Vector2Range : ValueRange<Vector2>
	{
	}

	[Serializable]
	public sealed class Vector3Range : ValueRange<Vector3>
	{
	}

	[Serializable]
	public sealed class Vector4Range : ValueRange<Vector4>
	{
	}

	[Serializable]
	public sealed class ColorRange : ValueRange<Color>
	{
	}

	public abstract class TweenMember : TweenEaseComponent
	{
		#region Inspector
		[SerializeField]
		protected Component component;

		[SerializeField]
		protected string member;

		[SerializeField]
		protected IntRange intRange;

		[SerializeField]
		protected FloatRange floatRange;

		[SerializeField]
		protected Vector3Range vector3Range;

		[SerializeField]
		protected Vector2Range vector2Range;

		[SerializeField]
		protected ColorRange colorRange;

		/// <summary>
		/// Compared against the parameter type names of each overload when the name alone is
		/// ambiguous.
		/// </summary>
		[SerializeField]
		protected string signature;
		#endregion
		
		#region Overrides
		public sealed override UnityEngine.Object Target
		{
			get { return component; }
		}
		
		protected override bool IsValid
		{
			// Only checks that both are set. A name that does not exist surfaces later, when
			// Member throws.
			get { return component && !string.IsNullOrEmpty(member); }
		}

		protected override void Reset()
		{
			// GetComponent<Component>() returns the first component on the GameObject.
			component = GetComponent<Component>();
		}
		#endregion
		
		#region Members
		protected abstract MemberTypes Type { get; }

		protected MemberInfo Member
		{
			get
			{
				// The lookup runs only once. A later change to component or member is not seen
				// because _member stays cached.
				if (_member == null)
				{
					// Public and non-public instance members are searched; static members are not.
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
					Type type = component.GetType();
					switch (Type)
					{
						case MemberTypes.Field: 
							_member = type.GetField(member, flags);
							break;
						case MemberTypes.Method:
							try
							{
								_member = type.GetMethod(member, flags);
							}
							catch (AmbiguousMatchException)
							{
								// GetMethod throws when overloads share the name. In that case, an
								// overload is chosen by joining its parameter type names, each
								// followed by a line break, and comparing the result with
								// signature. For example, (int, Vector3) gives "Int32", newline,
								// "Vector3", newline.
								MethodInfo[] methods = type.GetMethods(flags);
								_member = methods.FirstOrDefault(method => method.Name == member && 
									method.GetParameters().Aggregate(new StringBuilder(), (builder, info) => builder.AppendLine(info.ParameterType.Name)).ToString() == signature);
							}
							break;
						case MemberTypes.Property:
							_member = type.GetProperty(member, flags);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					// Throws when no member is found, including when no overload matches
					// signature.
					if (_member == null) throw new ArgumentException();
				}
				
				return _member;
			}
		}
		
		private MemberInfo _member;
		#endregion
	}
}

/*
 * Marks a parameterless method to run when the bound source raises a changing notification for the
 * named property.
 */
using System;

namespace Ixvalin.ComponentModel.Observable
{
	[AttributeUsage( AttributeTargets.Method )]
	public sealed class PropertyChangingCallbackAttribute : PropertyCallbackAttribute
	{
		public PropertyChangingCallbackAttribute( string property )
			: base( property )
		{
		}
	}
}

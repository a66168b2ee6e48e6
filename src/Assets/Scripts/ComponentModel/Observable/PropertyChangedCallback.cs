/*
 * Marks a parameterless method to run when the bound source raises a changed notification for the
 * named property.
 */
using System;

namespace Ixvalin.ComponentModel.Observable
{
	[AttributeUsage( AttributeTargets.Method )]
	public sealed class PropertyChangedCallbackAttribute : PropertyCallbackAttribute
	{
		public PropertyChangedCallbackAttribute( string property )
			: base( property )
		{
		}
	}
}

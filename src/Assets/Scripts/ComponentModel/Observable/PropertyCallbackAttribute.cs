/*
 * Abstract base attribute for marking callback methods; it stores only the name of the property
 * whose notifications the method receives.
 */
using System;

namespace Ixvalin.ComponentModel.Observable
{
	[AttributeUsage(AttributeTargets.Method)]
	public abstract class PropertyCallbackAttribute : Attribute
	{
		private readonly string _property;

		protected PropertyCallbackAttribute( string property )
		{
			_property = property;
		}

		public string Property
		{
			get { return _property; }
		}
	}
}

/*
 * Event data naming the property a notification concerns; subscriber collections compare
 * PropertyName with each subscriber's property to decide which ones run.
 */
using System;

namespace Ixvalin.ComponentModel.Observable
{
	public class PropertyEventArgs : EventArgs
	{
		public PropertyEventArgs( string name )
		{
			PropertyName = name;
		}

		public string PropertyName { get; private set; }

		public override string ToString()
		{
			return string.Format( "PropertyName: {0}", PropertyName );
		}
	}
}

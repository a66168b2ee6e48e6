/*
 * A subscriber pairs a property name with an action to run when an event for that property
 * arrives. The concrete subscriber adapts three callback shapes into one
 * Action<PropertyEventArgs>, so Notify is a single invoke.
 */
using System;
using UnityEngine;

namespace Ixvalin.ComponentModel.Observable
{
	internal abstract class PropertySubscriber
	{
		public string Property { get; protected set; }

		protected PropertySubscriber( string property )
		{
			Property = property;
		}

		public abstract void Notify( PropertyEventArgs args );
	}

	internal sealed class PropertyCallbackSubscriber : PropertySubscriber
	{
		private readonly Action<PropertyEventArgs> _callback; // action with argument

		public PropertyCallbackSubscriber( string property, Action<PropertyEventArgs> callback )
			: base( property )
		{
			_callback = callback;
		}

		public PropertyCallbackSubscriber( string property, Action callback )
			: base( property )
		{
			// Parameterless callbacks ignore the event data.
			_callback = args => callback();
		}

		public PropertyCallbackSubscriber( string property, Func<System.Collections.IEnumerator> coroutine, MonoBehaviour target )
			: base( property )
		{
			// Each notification calls the factory for a fresh enumerator and starts it as a
			// coroutine on the given MonoBehaviour, so overlapping changes run overlapping
			// coroutines.
			_callback = args => target.StartCoroutine( coroutine() );
		}

		public override void Notify( PropertyEventArgs args )
		{
			_callback( args );
		}
	}
}

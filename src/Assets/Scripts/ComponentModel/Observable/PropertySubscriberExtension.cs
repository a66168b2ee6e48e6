/*
 * Reflects over an object's methods and turns each one marked with a given callback attribute into
 * a subscriber for the named property. Build checks every marked method, throws ArgumentException
 * for unsupported shapes, and wraps the method in a delegate bound to the object. The two public
 * helpers run Build for the changed and changing attributes and pack the results into a
 * PropertySubscriberCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace Ixvalin.ComponentModel.Observable
{
	internal static class PropertySubscriberExtension
	{
		/// <summary>
		/// This is a lazy iterator, so errors surface only when the sequence is enumerated, which
		/// the ToArray calls below do at once.
		/// </summary>
		private static IEnumerable<PropertySubscriber> Build<T, TAttribute>( T provider, BindingLevel level )
			where T : class where TAttribute : PropertyCallbackAttribute
		{
			// Static and non-public methods are included, but this lookup does not return private
			// methods declared on a base class of the runtime type.
			var methods = provider.GetType().GetMethods( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static );
			foreach( var method in methods )
			{
				if( !method.IsDefined( typeof( TAttribute ), true ) )
					continue;

				if( method.IsGenericMethod || method.IsAbstract )
					throw new ArgumentException( "Generic/abstract method is not supported", string.Format( "{0}.{1}", typeof( T ).Name, method.Name ) );

				// A non-void method passes only if it returns IEnumerator, the level has the
				// Coroutine flag, and the object is a MonoBehaviour that can start the coroutine.
				// For example, an IEnumerator callback bound with a level lacking Coroutine throws
				// here.
				if( method.ReturnType != typeof( void ) )
				{
					if( method.ReturnType != typeof( System.Collections.IEnumerator ) )
						throw new ArgumentException( "Only method with return type of void or IEnumerator is supported", string.Format( "{0}.{1}", typeof( T ).Name, method.Name ) );

					if( ( level & BindingLevel.Coroutine ) != BindingLevel.Coroutine )
						throw new ArgumentException( "Coroutine support is not enabled", string.Format( "{0}.{1}", typeof( T ).Name, method.Name ) );

					if( !( provider is MonoBehaviour ) )
						throw new ArgumentException( "Coroutine is supported on MonoBehaviour target only", string.Format( "{0}.{1}", typeof( T ).Name, method.Name ) );
				}

				// The attribute's Property names the property the new subscriber listens to.
				var attribute = (TAttribute)Attribute.GetCustomAttribute( method, typeof( TAttribute ), true );
				var parameters = method.GetParameters();
				if( parameters.Length != 0 )
					throw new ArgumentException( "Only method with no arguments is supported", string.Format( "{0}.{1}", typeof( T ).Name, method.Name ) );

				// Void methods become plain actions, and IEnumerator methods become coroutine
				// factories started on the provider.
				if( method.ReturnType == typeof( void ) )
					yield return new PropertyCallbackSubscriber( attribute.Property, BuildDelegate<T, Action>( provider, method ) );
				else // method.ReturnType == typeof( IEnumerator )
					yield return new PropertyCallbackSubscriber( attribute.Property, BuildDelegate<T, Func<System.Collections.IEnumerator>>( provider, method ), provider as MonoBehaviour );
			}
		}

		private static TDelegate BuildDelegate<T, TDelegate>( T target, MethodInfo method )
			where T : class where TDelegate : class
		{
			// Static methods get a null target, so the delegate is not bound to an instance.
			return Delegate.CreateDelegate( typeof( TDelegate ), method.IsStatic ? null : target, method ) as TDelegate;
		}

		/// <summary>
		/// Gets the value changed notification subscriber for observable property changed event.
		/// </summary>
		/// <returns>The value changed notification subscribers.</returns>
		/// <param name="provider">Provider.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static PropertySubscriberCollection GetPropertyChangedNotifications<T>( this T provider, BindingLevel level )
			where T : class
		{
			// ToArray forces the iterator, so an invalid callback throws here rather than during a
			// later notification.
			return new PropertySubscriberCollection( Build<T, PropertyChangedCallbackAttribute>( provider, level ).ToArray() );
		}

		/// <summary>
		/// Gets the value changing notification subscriber for observable property changing event.
		/// </summary>
		/// <returns>The value changing notification subscribers.</returns>
		/// <param name="provider">Provider.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static PropertySubscriberCollection GetPropertyChangingNotifications<T>( this T provider, BindingLevel level )
			where T : class
		{
			return new PropertySubscriberCollection( Build<T, PropertyChangingCallbackAttribute>( provider, level ).ToArray() );
		}
	}
}

/*
 * Holds the subscribers built for one target and one event kind. It dispatches an event, in array
 * order, to those whose property name equals the event's; a name that matches none does nothing.
 */
namespace Ixvalin.ComponentModel.Observable
{
	internal sealed class PropertySubscriberCollection
	{
		private readonly PropertySubscriber[] _subscribers;

		public PropertySubscriberCollection( PropertySubscriber[] subscribers )
		{
			_subscribers = subscribers;
		}

		public int Count { get { return _subscribers.Length; } }

		public void Notify( PropertyEventArgs args )
		{
			foreach( var subscriber in _subscribers )
				if( subscriber.Property == args.PropertyName )
					subscriber.Notify( args );
		}
	}
}

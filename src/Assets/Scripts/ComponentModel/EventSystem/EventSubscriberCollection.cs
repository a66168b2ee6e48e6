/*
 * Fixed array of subscribers that forwards each event to all of them in array order, each deciding
 * for itself whether the event matches; Count is the array length.
 */
using System;

namespace Ixvalin.ComponentModel.EventSystem
{
    internal sealed class EventSubscriberCollection
    {
        private readonly EventSubscriber[] _subscribers;

        public EventSubscriberCollection(EventSubscriber[] subscribers)
        {
            _subscribers = subscribers;
        }

        public int Count
        {
            get { return _subscribers.Length; }
        }

        public void Notify(EventArgs args)
        {
            foreach (var subscriber in _subscribers)
            {
                subscriber.Notify(args);
            }
        }
    }
}

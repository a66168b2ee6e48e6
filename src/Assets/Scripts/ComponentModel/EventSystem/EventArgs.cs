/*
 * Event data carrying the sender, the event object itself, which subscribers match by runtime type
 * and optionally by value, and an optional Data payload that is null when the two-argument
 * constructor is used.
 */
using JetBrains.Annotations;
using System;

namespace Ixvalin.ComponentModel.EventSystem
{
    public class EventArgs : System.EventArgs
    {
        public EventArgs(object sender, [NotNull] object @event)
        {
            Sender = sender;
            Event = @event;
        }

        public EventArgs(object sender, [NotNull] object @event, object data)
            : this(sender, @event)
        {
            Data = data;
        }

        public object Sender { get; private set; }

        public object Event { get; private set; }

        public object Data { get; private set; }

        public T GetUnderlyingEvent<T>()
        {
            // Throws InvalidOperationException when Event is not a T, including when it is null.
            if (Event is T)
            {
                return (T)Event;
            }
            throw new InvalidOperationException();
        }

        public override string ToString()
        {
            return string.Format("Sender: {0}, Event: {1}, Data: {2}", Sender, Event, Data);
        }
    }
}

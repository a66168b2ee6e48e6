/*
 * Subscribers that receive every event and filter it themselves. EventCallbackSubscriber takes the
 * event type and optional value from an EventCallbackAttribute, and adapts one of several handler
 * shapes into a single Action<EventArgs>. These shapes include plain actions, actions taking the
 * args or the Data payload, and coroutine factories started on a MonoBehaviour. Notify runs the
 * handler only when the event's runtime type equals the expected type exactly and, if a value was
 * given, the event equals it.
 */
using Ixvalin.ComponentModel.Observable;
using System;
using System.Collections;
using UnityEngine;

namespace Ixvalin.ComponentModel.EventSystem
{
    internal abstract class EventSubscriber
    {
        protected readonly Type eventType;
        protected readonly object eventValue;

        protected EventSubscriber(Type eventType, object eventValue)
        {
            this.eventType = eventType;
            this.eventValue = eventValue;
        }

        public abstract void Notify(EventArgs args);
    }

    internal sealed class EventCallbackSubscriber : EventSubscriber
    {
        public readonly bool oneTime;
        private bool _invoked;

        private readonly Action<EventArgs> _callback;

        /// <summary>
        /// Shared by every public constructor to copy the filter and the one-time flag from the
        /// attribute; each then sets _callback.
        /// </summary>
        private EventCallbackSubscriber(EventCallbackAttribute attribute)
            : base(attribute.EventType, attribute.EventValue)
        {
            oneTime = attribute.OneTime;
        }

        public EventCallbackSubscriber(EventCallbackAttribute attribute, Action callback)
            : this(attribute)
        {
            _callback = args => callback();
        }

        public EventCallbackSubscriber(EventCallbackAttribute attribute, Action<EventArgs> callback)
            : this(attribute)
        {
            _callback = callback;
        }

        public EventCallbackSubscriber(EventCallbackAttribute attribute, Func<IEnumerator> coroutine, MonoBehaviour target)
            : this(attribute)
        {
            // The factory is called on every notification, so each event starts a fresh enumerator
            // on target.
            _callback = args => target.StartCoroutine(coroutine());
        }

        public EventCallbackSubscriber(EventCallbackAttribute attribute, Action<object> @delegate)
            : this(attribute)
        {
            // The handler receives only the Data payload, which may be null.
            _callback = args => @delegate(args.Data);
        }

        public EventCallbackSubscriber(EventCallbackAttribute attribute, Func<object, IEnumerator> coroutine, MonoBehaviour target)
            : this(attribute)
        {
            _callback = args => target.StartCoroutine(coroutine(args.Data));
        }

        public EventCallbackSubscriber(EventCallbackAttribute attribute, Func<EventArgs, IEnumerator> coroutine, MonoBehaviour target)
            :this(attribute)
        {
            _callback = args => target.StartCoroutine(coroutine(args));
        }

        public override void Notify(EventArgs args)
        {
            // Exact type equality: a subscriber for a base type does not receive instances of
            // derived types.
            if (args.Event.GetType() != eventType) return;
            // Once a one-time subscriber has run, later matching events are ignored.
            if (_invoked && oneTime) return;
            if (eventValue == null)
            {
                _callback(args);
            }
            else if (eventValue.Equals(args.Event))
            {
                _callback(args);
            }
            else
            {
                // A value mismatch returns before _invoked is set, so non-matching events do not
                // use up a one-time subscriber.
                return;
            }
            // Set only after the callback returns, so a callback that throws leaves a one-time
            // subscriber still armed.
            _invoked = true;
        }
    }
}

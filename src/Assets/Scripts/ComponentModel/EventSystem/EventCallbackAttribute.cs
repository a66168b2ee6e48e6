/*
 * Marks a method as a handler for every event of a type, or, when given an object, only for events
 * equal to that value. AllowMultiple lets one method listen to several. EventValue stays null in
 * the type-only form, and OneTime limits the handler to its first matching event.
 */
using JetBrains.Annotations;
using System;

namespace Ixvalin.ComponentModel.EventSystem
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventCallbackAttribute : Attribute
    {
        private readonly Type _eventType;
        private readonly object _eventValue;

        public EventCallbackAttribute(Type eventType)
        {
            _eventType = eventType;
        }

        public EventCallbackAttribute([NotNull] object @event)
        {
            _eventType = @event.GetType();
            _eventValue = @event;
        }

        public Type EventType
        {
            get { return _eventType; }
        }

        public object EventValue
        {
            get { return _eventValue; }
        }

        public bool OneTime { get; set; }
    }
}

/*
 * Named wrapper around an action taking a bound property's old and new values as object.
 * BindingHelper builds the action so both are cast to the bound method's parameter type before the
 * call.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingCallbackWithParameters is deprecated", true)]
    public sealed class BindingCallbackWithParameters
    {
        private readonly Action<object, object> _invoker;

        public BindingCallbackWithParameters(string name, Action<object, object> invoker)
        {
            Name = name;
            _invoker = invoker;
        }

        public string Name { get; private set; }

        public void Invoke(object oldValue, object newValue)
        {
            _invoker.Invoke(oldValue, newValue);
        }
    }
}

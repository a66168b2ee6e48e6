/*
 * Named wrapper around a parameterless action; BindingHelper builds one per bound method with the
 * target already captured, and BindingCallbackGroup invokes it on a change.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingCallback is deprecated", true)]
    public sealed class BindingCallback
    {
        private readonly Action _invoker;

        public BindingCallback(string name, Action invoker)
        {
            Name = name;
            _invoker = invoker;
        }

        public string Name { get; private set; }

        public void Invoke()
        {
            _invoker.Invoke();
        }
    }
}

/*
 * Pairs a watched property with a parameterless callback. Each Update polls the property and calls
 * back only when its value differs from the last poll.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingCallbackGroup is deprecated", true)]
    public sealed class BindingCallbackGroup : BindingGroup
    {
        public BindingCallbackGroup(BindingProperty property, BindingCallback callback, ushort priority)
            : base(priority)
        {
            Property = property;
            Callback = callback;
        }

        public BindingProperty Property { get; set; }
        public BindingCallback Callback { get; set; }

        public override void Update()
        {
            // The first poll only records the value and returns false, so the callback never runs
            // on the first Update.
            if (Property.CheckChange())
            {
                Callback.Invoke();
            }
        }
    }
}

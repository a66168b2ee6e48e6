/*
 * Pairs a watched property with a callback that receives its old and new values. Update forwards
 * both values only when the poll reports a change.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingCallbackWithParametersGroup is deprecated", true)]
    public sealed class BindingCallbackWithParametersGroup : BindingGroup
    {
        public BindingCallbackWithParametersGroup(BindingProperty property, BindingCallbackWithParameters callback, ushort priority)
            : base(priority)
        {
            Property = property;
            Callback = callback;
        }

        public BindingProperty Property { get; set; }
        public BindingCallbackWithParameters Callback { get; set; }

        public override void Update()
        {
            object oldValue, newValue;
            // The first poll reports nothing; after that, a value going from 3 to 5 calls back
            // with (3, 5) once, and the pair stays quiet until the value moves again.
            if (Property.CheckChange(out oldValue, out newValue))
            {
                Callback.Invoke(oldValue, newValue);
            }
        }
    }
}

/*
 * Shared base of the binding attributes, carrying the Priority that orders binding groups in
 * Bindings.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingAttribute is deprecated", true)]
    public abstract class BindingAttribute : Attribute
    {
        protected BindingAttribute()
        {
        }

        public ushort Priority { get; set; }
    }
}

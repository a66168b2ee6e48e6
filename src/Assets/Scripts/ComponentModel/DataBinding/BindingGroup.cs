/*
 * Common base of the binding units that Bindings runs in sequence: subclasses poll and act in
 * Update, and Priority, fixed at construction, sets their place in that sequence.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingGroup is deprecated", true)]
    public abstract class BindingGroup
    {
        public abstract void Update();

        protected BindingGroup(ushort priority)
        {
            Priority = priority;
        }

        public ushort Priority { get; private set; }
    }
}

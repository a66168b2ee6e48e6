/*
 * Holds binding groups in the order given, which GetBindings sorts by descending priority, and
 * runs each group's Update in that order on every call.
 */
using Ixvalin.ComponentModel.Observable;
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("Bindings is deprecated", true)]
    public sealed class Bindings
    {
        private readonly BindingGroup[] _groups;

        public Bindings(BindingGroup[] groups)
        {
            _groups = groups;
        }

        public void Update()
        {
            foreach (var group in _groups)
            {
                group.Update();
            }
        }
    }
}

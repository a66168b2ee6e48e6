/*
 * Marks a public void instance method to run when the context property at Path, a dot-separated
 * chain, changes. The method takes no parameters, or old and new values of the property's exact
 * type.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingCallbackAttribute is deprecated", true)]
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class BindingCallbackAttribute : BindingAttribute
    {
        private readonly string _path;

        public BindingCallbackAttribute(string path)
        {
            _path = path;
        }

        public string Path
        {
            get { return _path; }
        }
    }
}

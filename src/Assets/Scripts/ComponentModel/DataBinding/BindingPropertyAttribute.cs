/*
 * Marks a context provider property to be bound to the view-model property at Path, a
 * dot-separated chain. Mode is OneWay when only the path is given.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingPropertyAttribute is deprecated", true)]
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BindingPropertyAttribute : BindingAttribute
    {
        private readonly string _path;
        private readonly BindingMode _mode;

        public BindingPropertyAttribute(string path)
        {
            _path = path;
            _mode = BindingMode.OneWay;
        }

        /// <summary>
        /// Both the marked property and every path segment need public getters and setters, and the
        /// two ends must have exactly the same type.
        /// </summary>
        public BindingPropertyAttribute(string path, BindingMode mode)
        {
            _path = path;
            _mode = mode;
        }

        public string Path
        {
            get { return _path; }
        }

        public BindingMode Mode
        {
            get { return _mode; }
        }
    }
}

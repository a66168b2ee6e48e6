/*
 * Marks a field to be filled from a JSON configuration tree: path is the lookup path, empty or
 * null is rejected, and throwOnNotfound (true unless given) decides whether a missing path throws
 * or leaves the field as it was.
 */
using System;

namespace Ixvalin.ComponentModel.Configuration
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConfigurableAttribute : Attribute
    {
        public readonly string path;
        public readonly bool throwOnNotfound = true;

        public ConfigurableAttribute(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            this.path = path;
        }

        public ConfigurableAttribute(string path, bool throwOnNotfound)
            : this(path)
        {
            this.throwOnNotfound = throwOnNotfound;
        }
    }
}

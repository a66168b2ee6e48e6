/*
 * Names a Resources text asset whose JSON configures a class's fields in place of the default
 * tree. useDefaultOnNotFound, true unless given, falls back to the default tree when that asset is
 * missing or empty.
 */
using System;

namespace Ixvalin.ComponentModel.Configuration
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationSourceAttribute : Attribute
    {
        public readonly string path;
        public readonly bool useDefaultOnNotFound = true;

        public ConfigurationSourceAttribute(string path)
        {
            this.path = path;
        }

        public ConfigurationSourceAttribute(string path, bool useDefaultOnNotFound)
            : this(path)
        {
            this.useDefaultOnNotFound = useDefaultOnNotFound;
        }
    }
}

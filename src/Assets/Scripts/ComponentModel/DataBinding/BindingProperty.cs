/*
 * Wraps a getter and setter pair with its declared type and remembers the last value it saw, so
 * callers can poll for changes. Each CheckChange overload compares the current value with the
 * remembered one using object.Equals. The first call on an instance only records the value and
 * reports no change. All three overloads share the remembered value, so each poll reports only
 * changes since the previous poll of any overload.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingProperty is deprecated", true)]
    public sealed class BindingProperty
    {
        /// <summary>
        /// False until the first CheckChange, which sets it; there is no reset.
        /// </summary>
        private bool _initialized;
        private object _oldValue;

        private readonly Func<object> _getter;
        private readonly Action<object> _setter;

        public BindingProperty(string name, Type type, Func<object> getter, Action<object> setter)
        {
            Name = name;
            _getter = getter;
            _setter = setter;
            Type = type;
        }

        public string Name { get; private set; }

        public Type Type { get; private set; }

        public object Value
        {
            get { return _getter.Invoke(); }
            // Writing does not update the remembered value, so a value set here shows up as a
            // change on the next poll.
            set { _setter.Invoke(value); }
        }

        public bool CheckChange()
        {
            if (!_initialized)
            {
                _oldValue = Value;
                _initialized = true;
                return false;
            }
            object newValue = Value;
            // Static Equals handles null on either side and compares boxed value types by value,
            // so a boxed 5 equals another boxed 5.
            if (Equals(_oldValue, newValue))
            {
                return false;
            }
            _oldValue = newValue;
            return true;
        }

        /// <summary>
        /// newValue always holds the current value, even when false is returned;
        /// BindingPropertyGroup's OneTime mode relies on this.
        /// </summary>
        public bool CheckChange(out object newValue)
        {
            if (!_initialized)
            {
                _oldValue = Value;
                newValue = _oldValue;
                _initialized = true;
                return false;
            }
            var currentValue = Value;
            if (Equals(_oldValue, currentValue))
            {
                newValue = currentValue;
                return false;
            }
            newValue = currentValue;
            _oldValue = currentValue;
            return true;
        }

        /// <summary>
        /// When nothing changed, both outputs hold the current value; after a change from 3 to 5,
        /// oldValue is 3 and newValue is 5.
        /// </summary>
        public bool CheckChange(out object oldValue, out object newValue)
        {
            if (!_initialized)
            {
                _oldValue = Value;
                oldValue = _oldValue;
                newValue = _oldValue;
                _initialized = true;
                return false;
            }
            var currentValue = Value;
            if (Equals(_oldValue, currentValue))
            {
                oldValue = currentValue;
                newValue = currentValue;
                return false;
            }
            oldValue = _oldValue;
            newValue = currentValue;
            _oldValue = currentValue;
            return true;
        }
    }
}

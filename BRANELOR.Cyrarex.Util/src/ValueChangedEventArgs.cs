using System;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Carries a value before and after a change.
    /// </summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Carries only the new value.
        /// </summary>
        public ValueChangedEventArgs(T newValue)
            : this(default(T), newValue)
        {
        }

        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }
}

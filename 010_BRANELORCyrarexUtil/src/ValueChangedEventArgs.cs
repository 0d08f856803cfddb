using System;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Event data carrying the new value of something that changed.
    /// </summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; private set; }
    }
}

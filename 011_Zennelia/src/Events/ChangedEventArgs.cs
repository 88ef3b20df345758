using System;

namespace Zennelia.Events
{
    /// <summary>
    /// Carries a value before and after a change. The setters are protected so only subclasses can
    /// replace them.
    /// </summary>
    public class ChangedEventArgs<T> : EventArgs
    {
        public ChangedEventArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public T OldValue { get; protected set; }

        public T NewValue { get; protected set; }
    }
}

using System;

namespace CalvoMex.Events.Extensions
{
    /// <summary>
    /// The witness parameter is never read. It only lets TEventArgs be inferred from the event's
    /// own type.
    /// </summary>
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// This extension method is dumb (from the sole point of view of the type system) and unambiguous
        /// (does not depend on the field or property value at runtime).
        /// </summary>
        public static EventRef<TEventArgs> ByRef<TEventArgs>(
            this EventHandler<TEventArgs> witness,
            Action<EventHandler<TEventArgs>> add,
            Action<EventHandler<TEventArgs>> remove)
            => Event.ByRef(add, remove);
    }
}

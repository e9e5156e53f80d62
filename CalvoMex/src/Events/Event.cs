/*
 * Wraps a pair of subscribe and unsubscribe delegates in a value that stands in for an event, so
 * code holding it can attach or detach handlers without a reference to the event's owner.
 * Event.ByRef and EventRef.Create both forward to the struct constructor, which rejects null
 * delegates.
 */
using System;

namespace CalvoMex.Events
{
    public static class Event
    {
        public static EventRef<TEventArgs> ByRef<TEventArgs>(
            Action<EventHandler<TEventArgs>> add,
            Action<EventHandler<TEventArgs>> remove)
            => EventRef.Create(add, remove);
    }

    public readonly struct EventRef<TEventArgs>
    {
        private readonly Action<EventHandler<TEventArgs>> _add;

        private readonly Action<EventHandler<TEventArgs>> _remove;

        public EventRef(Action<EventHandler<TEventArgs>> add, Action<EventHandler<TEventArgs>> remove)
        {
            _add = add ?? throw new ArgumentNullException(nameof(add));
            _remove = remove ?? throw new ArgumentNullException(nameof(remove));
        }

        /// <summary>
        /// Allows += and -= on the struct itself, and each one goes straight to the wrapped
        /// delegate.
        /// </summary>
        public event EventHandler<TEventArgs> Handler
        {
            add => Add(value);
            remove => Remove(value);
        }

        public void Add(EventHandler<TEventArgs> value) => _add(value);

        public void Remove(EventHandler<TEventArgs> value) => _remove(value);
    }

    public static class EventRef
    {
        public static EventRef<TEventArgs> Create<TEventArgs>(
            Action<EventHandler<TEventArgs>> add,
            Action<EventHandler<TEventArgs>> remove)
            => new EventRef<TEventArgs>(add, remove);
    }
}

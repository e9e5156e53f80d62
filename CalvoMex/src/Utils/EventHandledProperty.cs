/*
 * Adapts DelegatedProperty to standard EventHandler<TEventArgs> events. Each Action handler is
 * wrapped in an EventHandler that ignores the sender and arguments, and subclasses only supply how
 * to attach and detach it.
 */
namespace CalvoMex.Utils
{
    using System;

    public abstract class EventHandledProperty<TValue, TEventArgs> : DelegatedProperty<TValue, EventHandler<TEventArgs>>
    {
        protected abstract void AddEventHandler(EventHandler<TEventArgs> eventHandler);

        protected abstract void RemoveEventHandler(EventHandler<TEventArgs> eventHandler);

        public EventHandledProperty(Func<TValue> getter)
            : base(getter)
        {
        }

        /// <summary>
        /// This method is not sealed, so a subclass can filter events before handler is called.
        /// </summary>
        protected override EventHandler<TEventArgs> GetDelegate(Action handler)
        {
            return (sender, e) => handler();
        }

        protected sealed override void AddDelegate(EventHandler<TEventArgs> @delegate)
        {
            this.AddEventHandler(@delegate);
        }

        protected sealed override void RemoveDelegate(EventHandler<TEventArgs> @delegate)
        {
            this.RemoveEventHandler(@delegate);
        }
    }
}

/*
 * Wraps a getter that runs on every read, plus a Changed event whose add and remove go to virtual
 * hooks. The base hooks do nothing, so only subclasses ever raise Changed.
 */
namespace CalvoMex.Utils
{
    using System;

    public class Property<TValue>
    {
        protected Func<TValue> Get { get; }

        public event Action Changed
        {
            add => this.AddChangedHandler(value);
            remove => this.RemoveChangedHandler(value);
        }

        public Property(Func<TValue> getter)
        {
            this.Get = getter ?? throw new ArgumentNullException(nameof(getter));
        }

        protected virtual void AddChangedHandler(Action handler)
        {
        }

        protected virtual void RemoveChangedHandler(Action handler)
        {
        }

        public static implicit operator TValue(Property<TValue> property)
        {
            return property.Get();
        }

        /// <summary>
        /// Lets a plain value stand in for a Property that always returns that constant.
        /// </summary>
        public static implicit operator Property<TValue>(TValue value)
        {
            return new Property<TValue>(() => value);
        }
    }
}

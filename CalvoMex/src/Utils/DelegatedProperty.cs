/*
 * Turns Property change subscriptions, which are plain Action handlers, into subscriptions on a
 * delegate-based source; subclasses supply how a handler is wrapped, attached and detached. The
 * wrapper for a handler is created once and stored with a count, so removing the handler detaches
 * the same delegate instance that was attached.
 */
namespace CalvoMex.Utils
{
    using System;
    using System.Collections.Generic;

    public abstract class DelegatedProperty<TValue, TDelegate> : Property<TValue> where TDelegate : Delegate
    {
        protected abstract TDelegate GetDelegate(Action handler);

        protected abstract void AddDelegate(TDelegate @delegate);

        protected abstract void RemoveDelegate(TDelegate @delegate);

        /// <summary>
        /// The dictionary is static, so all instances with the same type arguments share one table;
        /// each entry holds the number of outstanding adds and the wrapper they used.
        /// </summary>
        private static Dictionary<Action, (int Count, TDelegate Delegate)> Delegates { get; }

        static DelegatedProperty()
        {
            DelegatedProperty<TValue, TDelegate>.Delegates = new Dictionary<Action, (int Count, TDelegate Delegate)>();
        }

        public DelegatedProperty(Func<TValue> getter)
            : base(getter)
        {
        }

        /// <summary>
        /// Example: adding the same handler twice attaches one wrapper twice and leaves Count at 2;
        /// the tuple is a value, so it must be written back to the dictionary.
        /// </summary>
        protected sealed override void AddChangedHandler(Action handler)
        {
            if (!DelegatedProperty<TValue, TDelegate>.Delegates.TryGetValue(handler, out var delegationInfo))
            {
                delegationInfo.Delegate = this.GetDelegate(handler);
            }

            this.AddDelegate(delegationInfo.Delegate);
            delegationInfo.Count++;
            DelegatedProperty<TValue, TDelegate>.Delegates[handler] = delegationInfo;
        }

        /// <summary>
        /// A handler that was never added is ignored, and its entry is removed once the count
        /// reaches zero.
        /// </summary>
        protected sealed override void RemoveChangedHandler(Action handler)
        {
            if (DelegatedProperty<TValue, TDelegate>.Delegates.TryGetValue(handler, out var delegationInfo))
            {
                this.RemoveDelegate(delegationInfo.Delegate);
                delegationInfo.Count--;

                if (delegationInfo.Count <= 0)
                {
                    DelegatedProperty<TValue, TDelegate>.Delegates.Remove(handler);
                }
                else
                {
                    DelegatedProperty<TValue, TDelegate>.Delegates[handler] = delegationInfo;
                }
            }
        }
    }
}

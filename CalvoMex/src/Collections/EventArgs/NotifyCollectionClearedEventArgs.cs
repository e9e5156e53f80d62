/*
 * Reports a cleared collection as a Reset change while still giving handlers the items that were
 * removed.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace CalvoMex.Collections.EventArgs
{

    public class NotifyCollectionClearedEventArgs : NotifyCollectionChangedEventArgs
    {

        public IList ClearedItems { get; }

        public NotifyCollectionClearedEventArgs(IList clearedItems)
            : base(NotifyCollectionChangedAction.Reset)
        {
            if (clearedItems == null)
                throw new ArgumentNullException(nameof(clearedItems));

            // ArrayList.ReadOnly wraps the list instead of copying it, so later changes to the
            // passed list show through.
            ClearedItems = ArrayList.ReadOnly(clearedItems);
        }
    }
}

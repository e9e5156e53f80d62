/*
 * Registers and unregisters collection-change handlers through CollectionChangedEventManager, a
 * weak event manager, so the source does not keep the handler's target alive.
 */
using System;
using System.Collections.Specialized;

namespace CalvoMex.Extensions
{
    public static class NotifyCollectionChangedExtensions
    {
        public static void AddHandler(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler) =>
            CollectionChangedEventManager.AddHandler(source, handler);

        public static void RemoveHandler(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler) =>
            CollectionChangedEventManager.RemoveHandler(source, handler);
    }
}

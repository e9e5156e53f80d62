/*
 * Extension helpers for observable collections: one refills a collection from another, and the
 * other keeps per-item subscriptions in step with a collection-changed notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using CalvoMex.Extensions;

namespace CalvoMex.Collections
{
	public static class ObservableCollectionExtentions
	{
		/// <summary>
		/// Clear the <see cref="ObservableCollection{T}"/> and fill it with the required items.
		/// </summary>
		public static void Reset<T>(this ObservableCollection<T> list, ObservableCollection<T> newList)
		{
			list.Clear();
			newList.ForEach(list.Add);
		}

		public static void HandleSubscriptionsOnCollectionChanged<TItem>(this IEnumerable<TItem> collection, Action<TItem> subscribe, Action<TItem> unsubscribe, NotifyCollectionChangedEventArgs changeArgs)
		{
			if (collection == null)
			{
				throw new ArgumentNullException(nameof(collection));
			}
			if (changeArgs == null)
			{
				throw new ArgumentNullException(nameof(changeArgs));
			}
			if (subscribe == null)
			{
				throw new ArgumentNullException(nameof(subscribe));
			}
			if (unsubscribe == null)
			{
				throw new ArgumentNullException(nameof(unsubscribe));
			}

			// Reset
			if (changeArgs.Action == NotifyCollectionChangedAction.Reset)
			{
				collection.ForEach(i =>
				{
					unsubscribe(i);
				});
				collection.ForEach(i =>
				{
					subscribe(i);
				});
			}
			else
			{
				// OldItems
				foreach (var i in changeArgs.OldItems?.Cast<TItem>() ?? Enumerable.Empty<TItem>())
				{
					unsubscribe(i);
				}

				// NewItems
				foreach (var i in changeArgs.NewItems?.Cast<TItem>() ?? Enumerable.Empty<TItem>())
				{
					subscribe(i);
				}
			}

			// ClearedItems
			if (changeArgs is EventArgs.NotifyCollectionClearedEventArgs clearedArgs)
			{
				foreach (var i in clearedArgs.ClearedItems.Cast<TItem>())
				{
					unsubscribe(i);
				}
			}
		}
	}
}

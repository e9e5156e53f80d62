/*
 * Keeps a KeyedCollection and an ObservableCollection holding the same items in the same order, so
 * that either one can be changed and the other follows. Each protected override on the keyed side
 * forwards the change to Observable. The ObservableComponent then calls back into the owner with
 * the flag false, which reaches the KeyedCollection base, and only after that updates its own list
 * and raises events. The bool flag is what stops the two sides from forwarding to each other
 * without end.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalvoMex.Collections
{
	/// <summary>
	/// Provides the base for a keyed collection that keeps an observable collection in sync.
	/// </summary>
	/// <typeparam name="TKey">The key to use for a given item.</typeparam>
	public abstract class KeyedCollectionWithObservable<TKey, TItem> : KeyedCollection<TKey, TItem>
	{
		public ObservableCollection<TItem> Observable { get; }

		protected KeyedCollectionWithObservable()
		{
			// This is assigned after the base constructor has run. Both lists therefore start
			// empty, and they stay aligned only while every change goes through one of the two.
			Observable = new ObservableComponent(this);
		}

		protected KeyedCollectionWithObservable(IEqualityComparer<TKey> comparer)
			: base(comparer)
		{
			Observable = new ObservableComponent(this);
		}

		protected KeyedCollectionWithObservable(IEqualityComparer<TKey> comparer, int dictionaryCreationThreshold)
			: base(comparer, dictionaryCreationThreshold)
		{
			Observable = new ObservableComponent(this);
		}

		protected override void ClearItems()
		{
			ClearItems(true);
		}

		/// <summary>
		/// With true, the change is routed through Observable. With false, it goes straight to the
		/// KeyedCollection base, and this is the form that ObservableComponent calls.
		/// </summary>
		private void ClearItems(bool observable)
		{
			if (observable)
			{
				Observable.Clear();
			}
			else
			{
				base.ClearItems();
			}
		}

		protected override void InsertItem(int index, TItem item)
		{
			InsertItem(index, item, true);
		}

		private void InsertItem(int index, TItem item, bool observable)
		{
			if (observable)
			{
				Observable.Insert(index, item);
			}
			else
			{
				base.InsertItem(index, item);
			}
		}

		protected override void RemoveItem(int index)
		{
			RemoveItem(index, true);
		}

		private void RemoveItem(int index, bool observable)
		{
			if (observable)
			{
				Observable.RemoveAt(index);
			}
			else
			{
				base.RemoveItem(index);
			}
		}

		protected override void SetItem(int index, TItem item)
		{
			SetItem(index, item, true);
		}

		private void SetItem(int index, TItem item, bool observable)
		{
			if (observable)
			{
				Observable[index] = item;
			}
			else
			{
				base.SetItem(index, item);
			}
		}


		private class ObservableComponent
			: ObservableCollectionComponent<KeyedCollectionWithObservable<TKey, TItem>, TItem>
		{
			public ObservableComponent(KeyedCollectionWithObservable<TKey, TItem> owner)
				: base(owner)
			{

			}

			protected override void ClearItemsOwner(KeyedCollectionWithObservable<TKey, TItem> owner)
			{
				owner.ClearItems(false);
			}

			protected override void InsertItemOwner(KeyedCollectionWithObservable<TKey, TItem> owner, int index, TItem item)
			{
				owner.InsertItem(index, item, false);
			}

			protected override void RemoveItemOwner(KeyedCollectionWithObservable<TKey, TItem> owner, int index)
			{
				owner.RemoveItem(index, false);
			}

			protected override void SetItemOwner(KeyedCollectionWithObservable<TKey, TItem> owner, int index, TItem item)
			{
				owner.SetItem(index, item, false);
			}

		}

	}
}

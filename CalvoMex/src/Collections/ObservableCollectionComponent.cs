/*
 * Base for an ObservableCollection that mirrors an owner collection. Each sealed override first
 * applies the change to the owner through an abstract hook and then to itself. If the owner
 * rejects a change by throwing, this list stays unchanged and no event is raised.
 */
using System.Collections.ObjectModel;

namespace CalvoMex.Collections
{
	/// <summary>
	/// Provides the base for a collection that requires an observable collection to be kept in sync.
	/// </summary>
	/// <typeparam name="TCollection">The owner collection.</typeparam>
	public abstract class ObservableCollectionComponent<TCollection, TItem> : ObservableCollection<TItem>
		where TCollection : Collection<TItem>
	{

		private readonly TCollection _owner;
		protected abstract void ClearItemsOwner(TCollection owner);
		protected abstract void InsertItemOwner(TCollection owner, int index, TItem item);
		protected abstract void RemoveItemOwner(TCollection owner, int index);
		protected abstract void SetItemOwner(TCollection owner, int index, TItem item);

		protected ObservableCollectionComponent(TCollection owner)
		{
			_owner = owner ?? throw new System.ArgumentNullException(nameof(owner));
		}

		protected sealed override void ClearItems()
		{
			ClearItemsOwner(_owner);
			base.ClearItems();
		}

		protected sealed override void InsertItem(int index, TItem item)
		{
			InsertItemOwner(_owner, index, item);
			base.InsertItem(index, item);
		}

		/// <summary>
		/// The owner has no move, so the move is done as a remove followed by an insert. Moving
		/// index 0 to 2 in [a, b, c] removes a, giving [b, c], and then inserts it at 2 for [b, c,
		/// a], which is the same order the base move produces.
		/// </summary>
		protected sealed override void MoveItem(int oldIndex, int newIndex)
		{
			var item = _owner[oldIndex];
			RemoveItemOwner(_owner, oldIndex);
			InsertItemOwner(_owner, newIndex, item);
			base.MoveItem(oldIndex, newIndex);
		}

		protected sealed override void RemoveItem(int index)
		{
			RemoveItemOwner(_owner, index);
			base.RemoveItem(index);
		}

		protected sealed override void SetItem(int index, TItem item)
		{
			SetItemOwner(_owner, index, item);
			base.SetItem(index, item);
		}

	}
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace CalvoMex.Collections
{
	/// <summary>
	/// Provides a bulk add/remove implementation of ObservableCollection.
	/// </summary>
	public class BulkObservableCollection<T> : ObservableCollection<T>, IBulkCollection<T>
	{
		#region Contructors

		public BulkObservableCollection() { }
		public BulkObservableCollection(IEnumerable<T> collection) : base(collection) { }
		public BulkObservableCollection(List<T> list) : base(list) { }

		#endregion

		#region Public Methods

		/// <summary>
		/// Items are appended to the inner list directly so that one Add notification covers the
		/// whole batch instead of one per item.
		/// </summary>
		public void AddRange(IEnumerable<T> items)
		{
			// An empty sequence raises no events at all.
			if (items.Any())
			{
				// Start index of the batch, taken before anything is appended.
				int index = Count;
				var added = items.ToList();
				foreach (var item in added)
				{
					Items.Add(item);
				}
				OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
				// The notice reports the same instances that were stored.
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added.AsReadOnly(), index));
			}
		}
		
		public void RemoveRange(IEnumerable<T> items)
		{
			if (items.Any())
			{
				// Each removed item is reported at the position it held when it was removed; the
				// items need not be contiguous.
				foreach (var item in items.ToList())
				{
					int index = Items.IndexOf(item);
					if (index >= 0)
					{
						Items.RemoveAt(index);
						OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
					}
				}
				OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			}
		}

		protected override void ClearItems()
		{
			// A copy is taken because RemoveRange walks the items while removing them from the
			// same list.
			RemoveRange(Items.ToList());
		}

		#endregion

	}
}

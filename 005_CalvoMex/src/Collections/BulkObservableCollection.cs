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
				foreach (var item in items)
				{
					Items.Add(item);
				}
				OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
				// The sequence is enumerated again here, so it must yield the same items each time
				// it is walked.
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items.ToList().AsReadOnly(), index));
			}
		}
		
		public void RemoveRange(IEnumerable<T> items)
		{
			if (items.Any())
			{
				// The reported index is the position of the first given item before removal; the
				// items need not be contiguous.
				int index = Items.IndexOf(items.FirstOrDefault());
				foreach (var item in items)
				{
					Items.Remove(item);
				}
				OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items.ToList().AsReadOnly(), index));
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

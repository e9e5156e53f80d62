using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CalvoMex.Extensions;

namespace CalvoMex.Collections
{
	/// <summary>
	/// A collection that can behave like a priority queue (enqueue/dequeue) while also giving <see cref="IEnumerable{T}"/>
	/// access to its contents in sorted order.
	///
	/// It's simple. With the added advantage of hackability. It uses a <see cref="List{T}"/> as its
	/// underlying collection, kept in sorted order. Enqueue finds the position of the item by a binary search
	/// before inserting it, and Dequeue removes the front item.
	///
	/// It's hackable, that is, you can mess up the queue by changing the contents in an out-of-order fashion.
	/// That should generally be avoided with an exception being the case where
	/// the IComparer is based on a few variable fields of the queued items.
	/// In that case, you can alter those fields, as long as you
	/// retain the <see pref="OptimisticPriorityQueue{T}.Comparer"/> used to create the queue and call
	/// the internal <see pref="List{T}.Sort()"/> routine. That is a nlog(n) operation, but certainly
	/// better than either using multiple queues with hard copy (non-reference) items or removing and
	/// re-inserting individual items on every change.
	/// </summary>
	public class OptimisticPriorityQueue<T> : IReadOnlyCollection<T>
	{
		/// <summary>
		/// Fixed when the queue is built; the list stays sorted only as long as this order holds
		/// for the items in it.
		/// </summary>
		private readonly IComparer<T> comparer;
		/// <summary>
		/// Kept in ascending order under the comparer, so index 0 is always the front.
		/// </summary>
		private readonly List<T> list;

		/// <summary>
		/// Returns the number of items in the queue.
		/// </summary>
		public int Count => list.Count;

		/// <summary>
		/// Returns the <see cref="IComparer{T}"/> that sorts the queue.
		/// </summary>
		/// <remarks>
		/// Retained for hacking only.
		/// </remarks>
		public IComparer<T> Comparer => comparer;

		/// <summary>
		/// The front of the queue, the first item out on Dequeue.
		/// </summary>
		public T Front => list.FirstOrDefault();

		/// <summary>
		/// Constructs an empty queue using the default comparer for T.
		/// </summary>
		public OptimisticPriorityQueue()
		{
			comparer = Comparer<T>.Default;
			list = new List<T>();
		}

		/// <summary>
		/// Constructs an empty queue using the supplied comparer (pass null for default).
		/// </summary>
		public OptimisticPriorityQueue(IComparer<T> comparer)
		{
			this.comparer = comparer ?? Comparer<T>.Default;
			list = new List<T>();
		}

		/// <summary>
		/// Constructs an empty queue using the supplied capacity and comparer (pass null for default).
		/// </summary>
		public OptimisticPriorityQueue(int capacity, IComparer<T> comparer)
		{
			this.comparer = comparer ?? Comparer<T>.Default;
			list = new List<T>(capacity);
		}

		/// <summary>
		/// Constructs a queue using the supplied comparer (pass null for default) and populates
		/// it with the passed collection.
		/// </summary>
		public OptimisticPriorityQueue(IEnumerable<T> collection, IComparer<T> comparer)
		{
			this.comparer = comparer ?? Comparer<T>.Default;
			list = new List<T>(collection);
			// The sort establishes the ordering that Enqueue, Contains and Dequeue rely on.
			list.Sort(this.comparer);
		}

		/// <summary>
		/// Adds the item to the queue in sorted order.
		/// </summary>
		public void Enqueue(T item)
		{
			// The binary-search insert keeps the list ordered; items that compare equal may end up
			// in any order relative to each other.
			list.InsertOrdered(item, comparer);
		}

		/// <summary>
		/// Removes the first item in the queue. An Exception is raised if the queue is empty.
		/// </summary>
		public void Dequeue(out T item)
		{
			// On an empty queue Front gives default(T) and RemoveAt(0) then throws
			// ArgumentOutOfRangeException.
			item = Front;
			list.RemoveAt(0);
		}

		/// <summary>
		/// Clears the queue of all items.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Tests if an item is already in the queue.
		/// </summary>
		/// <remarks>
		/// Because the underlying <see cref="List{T}"/> is sorted, this is a O(log(n)) operation.
		/// </remarks>
		public bool Contains(T item)
		{
			// Finds an item that compares equal under the comparer, which need not be the same
			// object.
			return list.BinaryContains(item, comparer);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			list.CopyTo(array, arrayIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Yields items in priority order, front first; modifying the queue during enumeration
			// makes the enumerator throw.
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

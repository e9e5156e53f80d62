/*
 * Builds Cartesian products of several sequences. The static Enumerable iterator walks every
 * combination like an odometer, and Array copies those rows into a two-dimensional array.
 * CartesianProduct<T> copies its inputs into lists and enumerates them on demand. Its Collections
 * views edit those lists in place, and each edit returns a separate product holding just the
 * combinations it added or removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CalvoMex.Utils
{
	public sealed class CartesianProduct
	{
		public static T[,] Array<T>(params IEnumerable<T>[] collections)
		{
			// m becomes the row count, the product of all sizes; an empty input ends the loop with
			// a zero-row array.
			int m = 1;
			int n = collections.Length;

			for (int i = 0; i < n; i++)
			{
				m *= collections[i].Count();

				if (m <= 0)
					return new T[0, n];
			}

			int offset = 0;
			var result = new T[m, n];

			foreach (var enumerator in Enumerable(collections))
			{
				int index = 0;

				foreach (var current in enumerator)
					result[offset, index++] = current;

				++offset;
			}

			return result;
		}

		public static IEnumerable<T[]> Enumerable<T>(params IEnumerable<T>[] collections)
		{
			// A null or empty argument yields no rows; because this is an iterator, nothing here
			// runs until the first MoveNext.
			int count = collections?.Length ?? 0;
			if (count > 0)
			{
				int index = 0;
				var enumerators = new IEnumerator<T>[count];

				try
				{
					while (index < count)
					{
						enumerators[index] = collections[index].GetEnumerator();
						++index;
					}
				}
				catch
				{
					// If a GetEnumerator call throws, the enumerators already created are disposed
					// before the exception is rethrown.
					while(--index >= 0)
						enumerators[index].Dispose();

					throw;
				}

				try
				{
					// Any empty collection means there are no combinations at all.
					if (System.Array.Exists(enumerators, x => !x.MoveNext()))
						yield break;

					while (true)
					{
						index = 0;

						yield return System.Array.ConvertAll(enumerators, x => x.Current);

						// Odometer step: position 0 varies fastest, and a finished position
						// restarts and carries into the next, so {a,b}×{1,2} yields [a,1], [b,1],
						// [a,2], [b,2]. Each restart calls GetEnumerator again, so every
						// collection must be enumerable repeatedly.
						while (!enumerators[index].MoveNext())
						{
							enumerators[index].Dispose();
							enumerators[index] = collections[index].GetEnumerator();
							enumerators[index].MoveNext();

							if (++index == count)
								yield break;
						}
					}
				}
				finally
				{
					// Runs when iteration finishes or when the caller disposes the enumerator
					// early.
					System.Array.ForEach(enumerators, x => x.Dispose());
				}
			}
		}

		public static CartesianProduct<T> Create<T>(IEnumerable<IEnumerable<T>> collections)
			=> new CartesianProduct<T>(collections);
	}

	public sealed class CartesianProduct<T> : IEnumerable<T[]>
	{
		private readonly List<T>[] collections;

		/// <summary>
		/// Product of the list sizes; 1 when there are no collections.
		/// </summary>
		public int Count => System.Linq.Enumerable.Aggregate(collections, 1, (product, list) => product * list.Count);
		/// <summary>
		/// Each call makes a new view over the same lists, so edits made through it show up here.
		/// </summary>
		public Collection.List Collections => Collection.List.Try(this);

		public CartesianProduct(int collectionCount)
		{
			if (collectionCount < 0)
				throw new ArgumentOutOfRangeException(nameof(collectionCount), collectionCount, "Cannot have negative number of collections.");

			collections = new List<T>[collectionCount];

			for (int i = 0; i < collectionCount; i++)
				collections[i] = new List<T>();
		}

		public CartesianProduct(IEnumerable<IEnumerable<T>> collections)
		{
			if (collections == null)
				throw new ArgumentNullException(nameof(collections));

			if (System.Linq.Enumerable.Any(collections, x => x == null))
				throw new ArgumentException("Collection enumerables cannot be null.", nameof(collections));

			// ToList copies each input, so later changes to the caller's sequences do not affect
			// this product.
			this.collections = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(collections, System.Linq.Enumerable.ToList));
		}

		public CartesianProduct(params IEnumerable<T>[] collections)
			: this(System.Linq.Enumerable.AsEnumerable(collections))
		{
		}

		public T[,] ToArray() => CartesianProduct.Array(collections);
		/// <summary>
		/// Reads the lists when enumeration starts, so edits made through Collections between
		/// enumerations change the result.
		/// </summary>
		public IEnumerator<T[]> GetEnumerator() => CartesianProduct.Enumerable(collections).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public sealed class Collection : IReadOnlyCollection<T>, IEquatable<Collection>
		{
			private readonly List<T>[] collections;
			private readonly int index;

			/// <summary>
			/// Refers to the slot in the shared array, so the view sees whichever list that slot
			/// holds.
			/// </summary>
			private ref List<T> Values => ref collections[index];

			private Collection(List<T>[] collections, int index)
			{
				this.collections = collections;
				this.index = index;
			}

			public int Count => Values.Count;

			public static Collection Try(CartesianProduct<T> product, int index)
			{
				if (product != null && index >= 0 && index < product.collections.Length)
					return new Collection(product.collections, index);

				return null;
			}

			public IEnumerator<T> GetEnumerator() => Values.GetEnumerator();

			public CartesianProduct<T> AddMany(IEnumerable<T> items)
			{
				// Appends to the shared list, then builds a product in which this position holds
				// only the new items, which is exactly the set of combinations the addition
				// created. A null argument adds nothing and yields an empty product.
				Values.AddRange(items = items ?? System.Linq.Enumerable.Empty<T>());
				return CreateCartesianProduct(items);
			}

			public CartesianProduct<T> RemoveMany(IEnumerable<T> items)
				=> CreateCartesianProduct(System.Linq.Enumerable.Where(items, Values.Remove));

			private CartesianProduct<T> CreateCartesianProduct(IEnumerable<T> items)
			{
				var temp = System.Array.ConvertAll(collections, System.Linq.Enumerable.AsEnumerable);
				temp[index] = items;
				return CartesianProduct.Create(temp);
			}

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

			public override bool Equals(object obj) => Equals(obj as Collection);
			/// <summary>
			/// Two views are equal when they share the same list array instance and the same index.
			/// </summary>
			public bool Equals(Collection other)
				=> other != null
				   && EqualityComparer<List<T>[]>.Default.Equals(collections, other.collections)
				   && index == other.index;
			public override int GetHashCode()
			{
				var hashCode = 1437165660;
				hashCode = hashCode * -1521134295 + EqualityComparer<List<T>[]>.Default.GetHashCode(collections);
				hashCode = hashCode * -1521134295 + index.GetHashCode();
				return hashCode;
			}

			public static bool operator ==(Collection left, Collection right) => EqualityComparer<Collection>.Default.Equals(left, right);
			public static bool operator !=(Collection left, Collection right) => !(left == right);

			public sealed class List : IReadOnlyList<Collection>, IEquatable<List>
			{
				private readonly List<T>[] collections;

				private List(List<T>[] collections)
				{
					this.collections = collections;
				}

				public int Count => collections.Length;

				public Collection this[int index]
				{
					get
					{
						if (index < 0 || index >= Count)
							throw new ArgumentOutOfRangeException(nameof(index));

						return new Collection(collections, index);
					}
				}

				public static List Try(CartesianProduct<T> product)
				{
					if (product != null)
						return new List(product.collections);

					return null;
				}

				public IEnumerator<Collection> GetEnumerator()
				{
					for (var i = 0; i < Count; i++)
						yield return new Collection(collections, i);
				}

				IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

				public override bool Equals(object obj) => Equals(obj as List);
				public bool Equals(List other) => other != null && EqualityComparer<List<T>[]>.Default.Equals(collections, other.collections);
				public override int GetHashCode() => 1285471921 + EqualityComparer<List<T>[]>.Default.GetHashCode(collections);

				public static bool operator ==(List left, List right) => EqualityComparer<List>.Default.Equals(left, right);
				public static bool operator !=(List left, List right) => !(left == right);
			}
		}
	}
}

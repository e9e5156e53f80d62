/*
 * Count-aware add and remove helpers for ICollection, built from Add, Remove, Contains and Clear,
 * plus bulk operations. The counting helpers use signed results: positive means copies were added,
 * negative means copies were removed. Count measures occurrences by removing them all and
 * re-adding the same number, so it changes the collection. Drain takes a snapshot and clears, and
 * Reset and DrainInto build on it. Both GetConsumingEnumerable overloads remove items lazily as
 * they yield them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvoMex.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Keeps removing until Remove returns false, and returns how many copies were removed.
        /// </summary>
        public static int RemoveEvery<T>(this ICollection<T> collection, T item)
        {
            var removed = 0;

            while (collection.Remove(item))
            {
                removed++;
            }

            return removed;
        }

        /// <summary>
        /// A positive count adds that many copies and a zero count does nothing. A negative count
        /// removes copies and stops early when none are left. For count -3 with one copy present,
        /// the first removal succeeds and the second fails at i = -1, so -1 is returned.
        /// </summary>
        public static int AddMany<T>(this ICollection<T> collection, T item, int count)
        {
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    collection.Add(item);
                }
            }
            else if (count < 0)
            {
                for (int i = 0; i > count; i--)
                {
                    if (!collection.Remove(item))
                    {
                        return i;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Negates both ways. RemoveMany(item, 3) calls AddMany(item, -3) and returns the positive
        /// number actually removed.
        /// </summary>
        public static int RemoveMany<T>(this ICollection<T> collection, T item, int count) => -collection.AddMany(item, -count);

        /// <summary>
        /// Removes and then re-adds every copy. For a list, those copies end up at the end, which
        /// changes the order.
        /// </summary>
        public static int Count<T>(this ICollection<T> collection, T item)
        {
            var count = collection.RemoveEvery(item);
            collection.AddMany(item, count);
            return count;
        }

        public static bool EnsureContains<T>(this ICollection<T> collection, T item)
        {
            if (collection.Contains(item))
            {
                return false;
            }

            collection.Add(item);
            return true;
        }

        /// <summary>
        /// Returns 1 when the item was added, 0 when it was already present, or minus the number of
        /// copies removed.
        /// </summary>
        public static int EnsureContains<T>(this ICollection<T> collection, T item, bool shouldContain)
        {
            return shouldContain ? (collection.EnsureContains(item) ? 1 : 0) : -collection.RemoveEvery(item);
        }

        /// <summary>
        /// A non-negative count is a target number of copies: with 2 present, a count of 5 adds 3
        /// and a count of 1 removes 1. A negative count removes that many copies.
        /// </summary>
        public static int EnsureContains<T>(this ICollection<T> collection, T item, int count)
        {
            if ((count >= 0) && collection.Contains(item))
            {
                count -= collection.Count(item);
            }

            return collection.AddMany(item, count);
        }

        public static void AddEach<T>(this ICollection<T> collection, IEnumerable<T> items) => items.ForEach(collection.Add);

        public static void RemoveEach<T>(this ICollection<T> collection, IEnumerable<T> items) => collection.TakeEach(items);

        public static void Reset<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            collection.AddEach(items);
        }

        public static void Reset<T>(this ICollection<T> collection, Func<IEnumerable<T>, IEnumerable<T>> transform)
        {
            // Drain takes a snapshot before clearing, so the transform sees the old items while
            // the collection is empty.
            collection.AddEach(transform(collection.Drain()));
        }

        public static void RemoveAll<T>(this ICollection<T> collection, Func<T, bool> predicate) => collection.TakeAll(predicate);

        public static void DrainInto<T>(this ICollection<T> collection, ICollection<T> destination) => destination.AddEach(collection.Drain());

        public static void AddMissing<T>(this ICollection<T> collection, IEnumerable<T> items) => collection.AddMissing(items, EqualityComparer<T>.Default);

        public static void AddMissing<T>(this ICollection<T> collection, IEnumerable<T> items, IEqualityComparer<T> comparer)
            => collection.AddEach(items.EachExcept(collection, comparer));

        public static void AddMissingBy<TSource, TKey>(this ICollection<TSource> collection, IEnumerable<TSource> items, Func<TSource, TKey> keySelector)
            => collection.AddMissingBy(items, keySelector, EqualityComparer<TKey>.Default);

        public static void AddMissingBy<TSource, TKey>(this ICollection<TSource> collection, IEnumerable<TSource> items, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
            => collection.AddEach(items.EachExceptBy(collection, keySelector, comparer));

        public static IList<T> EnsureContainsEach<T>(this ICollection<T> collection, IEnumerable<T> items) => items.EnsureContainedBy(collection).ToList();

        public static IList<T> Drain<T>(this ICollection<T> collection)
        {
            var drained = collection.ToList();
            collection.Clear();
            return drained;
        }

        public static IList<T> TakeEach<T>(this ICollection<T> collection, IEnumerable<T> items) => items.RemoveFrom(collection).ToList();

        /// <summary>
        /// The matches are collected into a list first, so the collection is not changed while
        /// Where is still enumerating it.
        /// </summary>
        public static IList<T> TakeAll<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            var taken = collection.Where(predicate).ToList();

            collection.RemoveEach(taken);

            return taken;
        }

        /// <remarks>
        /// Remove each item in an enumerable collection until empty.
        /// <br/>
        /// NOTE: Does not clear the collection. Relies on the collection be longer than the enumerator.
        /// </remarks>
        public static IEnumerable<T> GetConsumingEnumerable<T>(this ICollection<T> collection)
        {
            // Each round uses a new enumerator, because removing an item invalidates the previous
            // one. The first item is removed and then yielded until the collection is empty.
            while (true)
            {
                var enumerator = collection.GetEnumerator();

                if (!enumerator.MoveNext())
                {
                    break;
                }

                var item = enumerator.Current;
                collection.Remove(item);

                yield return item;
            }
        }

        /// <remarks>
        /// For each item in an enumerable collection, remove until empty.
        /// <br/>
        /// NOTE: Does not clear the collection. Relies on the collection be longer than the enumerator.
        /// </remarks>
        public static IEnumerable<T> GetConsumingEnumerable<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            while (true)
            {
                // Each round scans from the start for the first item the predicate accepts. A full
                // scan with no match ends the sequence, and using disposes the enumerator after
                // every round.
                using var enumerator = collection.GetEnumerator();

                do
                {
                    if (!enumerator.MoveNext())
                    {
                        yield break;
                    }
                }
                while (!predicate(enumerator.Current));

                collection.Remove(enumerator.Current);
                yield return enumerator.Current;
            }
        }
    }
}

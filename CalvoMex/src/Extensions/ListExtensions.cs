/*
 * Extends IList<T> with the search, insert and removal operations that List<T> and arrays already
 * have, plus sorted-insert, binary-search and take helpers. Several core methods first test for
 * List<T> or T[] and hand off to the built-in version, falling back to an index loop over the
 * IList<T> interface. The shorter overloads fill in index, count or comparer and delegate to one
 * full overload. Sorted insertion finds its slot with FindLastIndex. The general RemoveAll
 * compacts kept items forward and then trims the tail through RemoveRange and CopyRange, so those
 * methods must keep their range meanings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CalvoMex.Extensions
{
    public static class ListExtensions
    {
        public static bool ContainsIndex<T>(this IList<T> list, int index)
        {
            // False for negative indices and for index == Count, so an empty list contains no
            // index.
            return (index >= 0) && (index < list.Count);
        }

        public static ReadOnlyCollection<T> AsReadOnly<T>(this IList<T> list) => new ReadOnlyCollection<T>(list);

        /// <summary>
        /// Inserts an item into a list and maintains the order of the list.
        /// </summary>
        /// <typeparam name="TSource">The type of the item to insert and the type of the items in the list.</typeparam>
        /// <typeparam name="TKey">The type of the key used for ordering.</typeparam>
        /// <param name="list">The list to insert the item into and maintain the order of.</param>
        /// <param name="item">The item to insert into to list.</param>
        /// <param name="keySelector">The selector for the key used for ordering.</param>
        public static void InsertOrderedBy<TSource, TKey>(this IList<TSource> list, TSource item, Func<TSource, TKey> keySelector) =>
            InsertOrderedBy<TSource, TKey>(list, item, keySelector, comparer: null);

        public static void InsertOrderedBy<TSource, TKey>(this IList<TSource> list, TSource item, Func<TSource, TKey> keySelector, IComparer<TKey>? comparer)
        {
            if (list is null) throw new ArgumentNullException(nameof(list));
            if (keySelector is null) throw new ArgumentNullException(nameof(keySelector));

            comparer ??= Comparer<TKey>.Default;

            var itemKey = keySelector(item);

            // Finds the last element whose key is at most the new key and inserts after it, so
            // equal keys keep their insertion order. Example: for keys [1,3,3,5], inserting 3
            // matches index 2 and inserts at 3; a key smaller than all others gives -1 + 1 = 0.
            // The list must already be ordered by the same comparer.
            var itemIndex = list.FindLastIndex(other => comparer.Compare(itemKey, keySelector(other)) >= 0) + 1;

            list.Insert(itemIndex, item);
        }

        public static void InsertOrderedByDescending<TSource, TKey>(this IList<TSource> list, TSource item, Func<TSource, TKey> keySelector) =>
            list.InsertOrderedBy(item, keySelector, Comparer<TKey>.Default.Inverse());

        public static void InsertEachOrderedByDescending<TSource, TKey>(this IList<TSource> list, IEnumerable<TSource> source, Func<TSource, TKey> keySelector) =>
           list.InsertEachOrderedBy(source, keySelector, Comparer<TKey>.Default.Inverse());

        public static void InsertEachOrderedBy<TSource, TKey>(this IList<TSource> list, IEnumerable<TSource> source, Func<TSource, TKey> keySelector) =>
            list.InsertEachOrderedBy(source, keySelector, Comparer<TKey>.Default);

        public static void InsertEachOrderedBy<TSource, TKey>(this IList<TSource> list, IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            // Each item is placed on its own, so source need not be sorted and the list stays
            // ordered after every step.
            source.ForEach(item => InsertOrderedBy(list, item, keySelector, comparer));
        }

        /// <summary>
        /// Inserts an element into an already sorted list in order.
        /// </summary>
        /// <typeparam name="T">The type of the item to insert and the type of the items in the list.</typeparam>
        /// <param name="list">The list to insert the item into and maintain the order of.</param>
        /// <param name="item">The item to insert into the list.</param>
        /// <param name="comparer">The comparer to compare items in the list.</param>
        public static void InsertOrdered<T>(this IList<T> list, T item, IComparer<T> comparer) =>
            InsertOrderedBy(list, item, a => a, comparer);

        public static void InsertOrdered<T>(this IList<T> list, T item) =>
            InsertOrdered(list, item, Comparer<T>.Default);

        /// <summary>
        /// Follows the List&lt;T&gt;.BinarySearch contract on the range [index, index+count): it
        /// returns the found index, or the bitwise complement of the insertion point.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, int index, int count, T item, IComparer<T>? comparer)
        {
            if (list is List<T> typedList)
            {
                return typedList.BinarySearch(index, count, item, comparer);
            }

            if (list is T[] array)
            {
                return Array.BinarySearch(array, index, count, item, comparer);
            }

            // Only the fallback path needs a concrete comparer, because List<T> and Array treat
            // null as the default comparer themselves.
            comparer ??= Comparer<T>.Default;

            var start = index;
            var end = index + count - 1;

            while (start <= end)
            {
                // Halving the distance from start avoids the overflow that start + end could hit
                // on very large ranges.
                var middle = start + ((end - start) >> 1);

                var compare = comparer.Compare(list[middle], item);

                switch (compare)
                {
                    case 0:
                        return middle;

                    case < 0:
                        start = middle + 1;
                        break;

                    case > 0:
                        end = middle - 1;
                        break;
                }
            }

            // ~start is negative and encodes where item would go. Example: searching [2,4,6] for 5
            // ends with start 2 and returns -3.
            return ~start;
        }

        public static int BinarySearch<T>(this IList<T> list, int index, int count, T item) => list.BinarySearch(index, count, item, comparer: Comparer<T>.Default);

        /// <summary>
        /// Searches from index through the end of the list.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, int index, T item, IComparer<T>? comparer) => list.BinarySearch(index, list.Count - index, item, comparer);

        public static int BinarySearch<T>(this IList<T> list, int index, T item) => list.BinarySearch(index, item, Comparer<T>.Default);

        public static int BinarySearch<T>(this IList<T> list, T item, IComparer<T>? comparer) => list.BinarySearch(0, item, comparer);

        public static int BinarySearch<T>(this IList<T> list, T item) => list.BinarySearch(0, item, Comparer<T>.Default);

        public static bool BinaryContains<T>(this IList<T> list, T item, IComparer<T>? comparer) =>
            list.BinarySearch(item, comparer) >= 0;

        public static bool BinaryRemove<T>(this IList<T> list, T item, IComparer<T>? comparer)
        {
            // When the list holds duplicates, the match the search lands on is removed, and that
            // is not necessarily the first one.
            var index = list.BinarySearch(item, comparer);

            if (index >= 0)
            {
                list.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the predicate unchanged; the list argument only lets the compiler infer T for a
        /// lambda.
        /// </summary>
        public static Predicate<T> Predicate<T>(this IList<T> list, Predicate<T> predicate) => predicate;

        /// <summary>
        /// Keeps the items that match by removing every item that does not.
        /// </summary>
        public static void Filter<T>(this IList<T> list, Predicate<T> predicate) => list.RemoveAll(predicate.Inverse());

        public static void CopyRange<T>(this IList<T> targetList, int targetStart, IList<T> sourceList, int sourceStart, int count)
        {
            // Copies forward one element at a time. This stays correct within a single list when
            // targetStart is below sourceStart, which is how RemoveRange uses it.
            for (int i = 0; i < count; ++i)
            {
                targetList[targetStart++] = sourceList[sourceStart++];
            }
        }

        /// <summary>
        /// Copies as many items as fit in both lists from their start positions. Example: a 5-item
        /// target from 1 and a 5-item source from 3 gives min(4, 2) = 2.
        /// </summary>
        public static void CopyRange<T>(this IList<T> targetList, int targetStart, IList<T> sourceList, int sourceStart) =>
            targetList.CopyRange(targetStart, sourceList, sourceStart, Math.Min(targetList.Count - targetStart, sourceList.Count - sourceStart));

        public static void CopyRange<T>(this IList<T> targetList, IList<T> sourceList) => targetList.CopyRange(0, sourceList, 0);

        public static void RemoveRange<T>(this IList<T> list, int index, int count)
        {
            if (list is List<T> typedList)
            {
                typedList.RemoveRange(index, count);
                return;
            }

            // NOTE: There are slightly more efficient ways to do this, but the technique below
            //       helps guarantee correctness due to less index bookkeeping.

            list.CopyRange(index, list, index + count);
            // Example: for [a,b,c,d,e] with index 1 and count 2, the copy gives [a,d,e,d,e], and
            // dropping the last two leaves [a,d,e].
            list.RemoveRange(list.Count - count);
        }

        public static void RemoveRange<T>(this IList<T> list, int index)
        {
            if (list is List<T> typedList)
            {
                typedList.RemoveRange(index, typedList.Count - index);
                return;
            }

            // NOTE: We cannot use the more efficient `RemoveRange(int index, int count)` because
            //       when the `index` is the length (which could happen) it will throw an
            //       exception. Observed on an ASP.NET Core Web App (.NET 3.1, C# 8.0).

            for (int i = list.Count - 1; i >= index; --i)
            {
                // Removing from the end backwards never shifts the items still to be removed. When
                // index equals Count, the loop does nothing.
                list.RemoveAt(i);
            }
        }

        public static int FindIndex<T>(this IList<T> list, int index, int count, Predicate<T> predicate)
        {
            if (list is List<T> typedList)
            {
                return typedList.FindIndex(index, count, predicate);
            }

            if (list is T[] array)
            {
                return Array.FindIndex(array, index, count, predicate);
            }

            // Scans [index, index+count) forward and returns the first match, or -1 if none.
            for (int end = index + count; index < end; ++index)
            {
                if (predicate(list[index])) return index;
            }

            return -1;
        }

        public static int FindIndex<T>(this IList<T> list, int index, Predicate<T> predicate) =>
            list.FindIndex(index, list.Count - index, predicate);

        public static int FindIndex<T>(this IList<T> list, Predicate<T> predicate) => list.FindIndex(0, predicate);

        public static int FindLastIndex<T>(this IList<T> list, int index, int count, Predicate<T> predicate)
        {
            if (list is List<T> typedList)
            {
                return typedList.FindLastIndex(index, count, predicate);
            }

            if (list is T[] array)
            {
                return Array.FindLastIndex(array, index, count, predicate);
            }

            // Walks backward from index over count elements, down to index - count + 1, so index
            // is the highest position searched, as in List<T>.FindLastIndex.
            for (int end = index - count; index > end; --index)
            {
                if (predicate(list[index])) return index;
            }

            return -1;
        }

        public static int FindLastIndex<T>(this IList<T> list, int index, Predicate<T> predicate) =>
            list.FindLastIndex(index, index + 1, predicate);

        public static int FindLastIndex<T>(this IList<T> list, Predicate<T> predicate) =>
            list.FindLastIndex(list.Count - 1, predicate);

        public static int RemoveAll<T>(this IList<T> list, int index, int count, Predicate<T> predicate)
        {
            // The built-in List<T>.RemoveAll only works on the whole list, so it is used only when
            // the range covers the whole list.
            if (index == 0 && count == list.Count)
            {
                if (list is List<T> typedList)
                {
                    return typedList.RemoveAll(predicate);
                }
            }

            var end = index + count;
            // Items before the first match stay where they are; compaction starts at that slot.
            var itemIndex = list.FindIndex(index, count, predicate);

            if (itemIndex >= 0)
            {
                var discrimination = predicate.Inverse();

                var nextItemIndex = itemIndex + 1;
                // itemIndex is the next free slot and nextItemIndex is the next kept item, which
                // is copied down into that slot. This loop tests each element of the range once,
                // in order.
                while ((nextItemIndex = list.FindIndex(nextItemIndex, end - nextItemIndex, discrimination)) >= 0)
                {
                    list[itemIndex++] = list[nextItemIndex++];
                }

                index = itemIndex;
                // Everything from the last written slot to the range end is now surplus, and its
                // length is the number removed. Example: removing evens from [1,2,3,4] moves 3
                // into slot 1, then RemoveRange(2, 2) leaves [1,3] and the method returns 2.
                count = end - index;
                list.RemoveRange(index, count);

                return count;
            }

            return 0;
        }

        public static int RemoveAll<T>(this IList<T> list, int index, Predicate<T> predicate) =>
            list.RemoveAll(index, list.Count - index, predicate);

        public static int RemoveAll<T>(this IList<T> list, Predicate<T> predicate) =>
            list.RemoveAll(0, predicate);

        public static IList<T> TakeAll<T>(this IList<T> list, int index, int count, Predicate<T> predicate)
        {
            List<T> items = new List<T>();
            // The predicate records each matched item as RemoveAll tests it, so the returned list
            // holds exactly the removed items.
            list.RemoveAll(index, count, item =>
            {
                if (predicate(item))
                {
                    items.Add(item);
                    return true;
                }

                return false;
            });

            return items;
        }

        public static IList<T> TakeAll<T>(this IList<T> list, int index, Predicate<T> predicate) =>
            list.TakeAll(index, list.Count - index, predicate);

        public static IList<T> TakeAll<T>(this IList<T> list, Predicate<T> predicate) => list.TakeAll(0, predicate);

        public static List<T> TakeAll<T>(this List<T> list, int index, int count, Predicate<T> predicate) =>
            (List<T>)((IList<T>)list).TakeAll(index, count, predicate);

        public static List<T> TakeAll<T>(this List<T> list, int index, Predicate<T> predicate) =>
            list.TakeAll(index, list.Count - index, predicate);

        public static List<T> TakeAll<T>(this List<T> list, Predicate<T> predicate) => list.TakeAll(0, predicate);

        public static int ReplaceAll<T>(this IList<T> list, int index, int count, Predicate<T> predicate, Func<T, T> replacer)
        {
            var replaceCount = 0;

            // Visits every index in the range once and replaces items in place, so the list's
            // length never changes.
            for (int i = index; i < index + count; ++i)
            {
                var item = list[i];
                if (predicate(item))
                {
                    list[i] = replacer(item);
                    ++replaceCount;
                }
            }

            return replaceCount;
        }

        public static int ReplaceAll<T>(this IList<T> list, int index, Predicate<T> predicate, Func<T, T> replacer) =>
            list.ReplaceAll(index, list.Count - index, predicate, replacer);

        public static int ReplaceAll<T>(this IList<T> list, Predicate<T> predicate, Func<T, T> replacer) =>
            list.ReplaceAll(0, predicate, replacer);

        public static T TakeAt<T>(this IList<T> list, int index)
        {
            // Reads the item before removing it, since RemoveAt shifts later items down into
            // index.
            var item = list[index];
            list.RemoveAt(index);

            return item;
        }

        public static T TakeFirst<T>(this IList<T> list) => list.TakeAt(0);

        public static T TakeLast<T>(this IList<T> list) => list.TakeAt(list.Count - 1);

        public static int Count<T>(this List<T> list, T item)
        {
            var count = 0;
            var index = -1;

            // Each round restarts IndexOf one past the last hit. Example: counting a in [a,b,a]
            // finds 0, then 2; index 3 is then out of range, so the loop ends with 2.
            while (list.ContainsIndex(++index))
            {
                index = list.IndexOf(item, index);
                count = index < 0 ? count : count + 1;
                if (index < 0) break;
            }

            return count;
        }
    }
}

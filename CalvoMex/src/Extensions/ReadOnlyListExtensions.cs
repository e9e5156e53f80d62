/*
 * Adds IndexOf-style searches to IReadOnlyList<T>: the first match, the last match, and a lazy
 * sequence of every matching index. Each compares with the given equality comparer, or with the
 * default one when null is passed. All three scan from index 0 upward.
 */
using System;
using System.Collections.Generic;

namespace CalvoMex.Extensions
{
    public static class ReadOnlyListExtensions
    {
        public static int IndexOf<T>(this IReadOnlyList<T> list, T item) =>
            list.IndexOf(item, EqualityComparer<T>.Default);

        public static int IndexOf<T>(this IReadOnlyList<T> list, T item, IEqualityComparer<T>? comparer)
        {
            comparer ??= EqualityComparer<T>.Default;
            var count = list.Count;
            for (int index = 0; index < count; ++index)
            {
                if (comparer.Equals(list[index], item)) return index;
            }

            return -1;
        }

        public static int LastIndexOf<T>(this IReadOnlyList<T> list, T item) =>
            list.LastIndexOf(item, EqualityComparer<T>.Default);

        public static int LastIndexOf<T>(this IReadOnlyList<T> list, T item, IEqualityComparer<T>? comparer)
        {
            if (list is null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            comparer ??= EqualityComparer<T>.Default;

            var lastIndex = -1;
            var count = list.Count;
            // The loop runs over the whole list and keeps overwriting lastIndex, so the result is
            // the highest matching index, or -1 when nothing matches.
            for (int index = 0; index < count; ++index)
            {
                if (comparer.Equals(list[index], item)) lastIndex = index;
            }

            return lastIndex;
        }

        public static IEnumerable<int> IndicesOf<T>(this IReadOnlyList<T> list, T item) =>
            list.IndicesOf(item, EqualityComparer<T>.Default);

        public static IEnumerable<int> IndicesOf<T>(this IReadOnlyList<T> list, T item, IEqualityComparer<T>? comparer)
        {
            // Because this method is an iterator, the null check and the scan run on the first
            // MoveNext, not at the call.
            if (list is null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            comparer ??= EqualityComparer<T>.Default;

            var count = list.Count;
            for (int index = 0; index < count; ++index)
            {
                if (comparer.Equals(list[index], item)) yield return index;
            }
        }
    }
}

/*
 * In-place insertion sort for any IList, with overloads that take a Comparer, a Comparison
 * delegate, or the default ordering.
 */
namespace CalvoMex.Utils
{
    using System;
    using System.Collections.Generic;

    public static class SortingExtensions
    {
        public static void InsertionSort<T>(this IList<T> list, Comparer<T> comparer)
        {
            if (list is null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            if (comparer is null)
            {
                throw new ArgumentNullException(nameof(comparer));
            }

            int n = list.Count;
            for (int i = 1; i < n; i++)
            {
                T key = list[i];
                int j = i - 1;

                // The strict > 0 test stops at equal elements, which keeps the sort stable.
                // Example: [3, 1, 2] becomes [1, 3, 2] after i = 1 and [1, 2, 3] after i = 2.
                while (j >= 0 && comparer.Compare(list[j], key) > 0)
                {
                    list[j + 1] = list[j];
                    j = j - 1;
                }

                list[j + 1] = key;
            }
        }

        public static void InsertionSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            // The null check runs before Comparer.Create is called.
            InsertionSort(list, Comparer<T>.Create(comparison ?? throw new ArgumentNullException(nameof(comparison))));
        }

        public static void InsertionSort<T>(this IList<T> list)
        {
            InsertionSort(list, Comparer<T>.Default);
        }
    }
}

/*
 * Reverses a comparer's ordering by swapping its arguments, so sorting with it gives descending
 * order.
 */
using System.Collections.Generic;

namespace CalvoMex.Extensions
{
    public static class ComparerExtensions
    {
        public static IComparer<T> Inverse<T>(this IComparer<T> comparer)
            => Comparer<T>.Create((x, y) => comparer.Compare(y, x));
    }
}

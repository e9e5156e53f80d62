/*
 * Supplies shared enumeration, search and copy logic for struct types that implement IFixed<T>,
 * using only their Count and indexer. Passing the struct with in avoids copying it, except where
 * an iterator is involved.
 */
using System;
using System.Collections.Generic;
using CalvoMex.Extensions;

namespace CalvoMex.Collections.FixedLength
{
    public static class Fixed<T>
    {
        /// <summary>
        /// Iterators cannot take in parameters, so the struct is copied here, and enumeration reads
        /// that copy.
        /// </summary>
        public static IEnumerator<T> Enumerator<TFixed>(TFixed @fixed)
            where TFixed : struct, IFixed<T>
        {
            for (int i = 0, j = @fixed.Count; i < j; ++i)
                yield return @fixed[i];
        }

        public static int IndexOf<TFixed>(in TFixed @fixed, T item)
            where TFixed : struct, IFixed<T>
        {
            // Goes through Enumerator, so the struct is copied once for each search.
            return Enumerator(@fixed).AsOneShotEnumerable().IndexOf(item);
        }

        public static bool Contains<TFixed>(in TFixed @fixed, T item)
            where TFixed : struct, IFixed<T>
        {
            return IndexOf(in @fixed, item) >= 0;
        }

        public static void CopyTo<TFixed>(in TFixed @fixed, ArraySegment<T> segment)
            where TFixed : struct, IFixed<T>
        {
            // The length check runs before any write, so a destination that is too short is left
            // untouched; any room past Count keeps its old contents.
            if (segment.Count < @fixed.Count)
                throw new ArgumentException("Copy destination too short.", nameof(segment));
            for (int i = 0, j = @fixed.Count; i < j; ++i)
            {
                ref T item = ref segment.At(i);
                item = @fixed[i];
            }
        }

        public static void CopyTo<TFixed>(in TFixed @fixed, T[] array, int index)
            where TFixed : struct, IFixed<T>
            => CopyTo(in @fixed, array.Segment(index));

        public static T[] ToArray<TFixed>(in TFixed @fixed)
            where TFixed : struct, IFixed<T>
        {
            // A Count of zero gives an empty array.
            var array = new T[@fixed.Count];
            CopyTo(in @fixed, array, 0);
            return array;
        }
    }
}

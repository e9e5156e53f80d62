/*
 * Adds by-reference element access and copy helpers to ArraySegment, working on the segment's
 * backing array shifted by its Offset.
 */
using System;
using System.Runtime.CompilerServices;

namespace CalvoMex.Extensions
{
    public static class ArraySegmentExtensions
    {
        /// <summary>
        /// Writes through the returned reference change the backing array at Offset + index.
        /// </summary>
        public static ref T At<T>(this in ArraySegment<T> segment, int index) => ref segment.Array[index + segment.Offset];

        public static void CopyTo<T>(this in ArraySegment<T> segment, T[] array, int index)
            => Array.Copy(segment.Array, segment.Offset, array, index, segment.Count);

        public static void CopyTo<T>(this in ArraySegment<T> segment, T[] array)
            => segment.CopyTo(array, 0);

        /// <summary>
        /// Copies this segment into other's backing array starting at other's Offset, after
        /// checking that the destination segment is long enough.
        /// </summary>
        public static void CopyTo<T>(this in ArraySegment<T> segment, ArraySegment<T> other)
        {
            if (other.Count < segment.Count)
            {
                throw new ArgumentException("Destination array segment shorter than source segment.", nameof(other));
            }

            segment.CopyTo(other.Array, other.Offset);
        }
    }
}

using System;

namespace CalvoMex.Extensions
{
    public static class Int32Extensions
    {
        // In mathematics, the concepts of clamping and wrapping are
        // important for restricting and cyclic values, respectively.

        public static int Max(this int value, int max) => Math.Min(value, max);

        /// <summary>
        /// Names read as bounds: Min(min) raises the value to at least min and Max(max) lowers it
        /// to at most max.
        /// </summary>
        public static int Min(this int value, int min) => Math.Max(value, min);

        /// <summary>
        /// The lower bound is applied first, so when min is above max the result is max.
        /// </summary>
        public static int Clamp(this int value, int min, int max) => value.Min(min).Max(max);

        /// <summary>
        /// Loops by whole counts, so far-out values take many steps and a count of zero or less
        /// never ends; for example Wrap(7, 0, 5) gives 2 and Wrap(-1, 0, 5) gives 4.
        /// </summary>
        public static int Wrap(this int value, int offset, int count)
        {
            // The offset is the range starting value.
            var start = offset;
            var end = offset + count - 1;

            // Reduce the value until it is below or equal to the end.
            while (value > end)
            {
                value -= count;
            }

            // Increase the value until it is greater than or equal to the start.
            while (value < start)
            {
                value += count;
            }

            // The value is guaranteed to be within [offset..offset+count-1].
            return value;
        }
    }
}

/*
 * Despite their names, Max caps value at an upper limit and Min raises it to a lower limit, which
 * is why Clamp chains Min(min) and then Max(max).
 */
using System;

namespace CalvoMex.Extensions
{
    /// <summary>
    /// Utility methods for doubles.
    /// </summary>
    public static class DoubleExtensions
    {
        public static double Max(this double value, double max) => Math.Min(value, max);

        public static double Min(this double value, double min) => Math.Max(value, min);

        /// <summary>
        /// Clamp(12, 0, 10): Min(0) keeps 12, then Max(10) returns 10.
        /// </summary>
        public static double Clamp(this double value, double min, double max) => value.Min(min).Max(max);

        /// <summary>
        /// Replaces value with the larger of value and other.
        /// </summary>
        public static void SetMax(this ref double value, double other) => value = value.Min(other);

        /// <summary>
        /// Replaces value with the smaller of value and other.
        /// </summary>
        public static void SetMin(this ref double value, double other) => value = value.Max(other);
    }
}

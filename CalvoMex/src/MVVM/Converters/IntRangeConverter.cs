/*
 * Turns an integer count into the sequence Enumerable.Range(start, count), where start comes from
 * the parameter and defaults to 0. ConvertBack recovers the count from such a sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CalvoMex.MVVM.Converters
{
    [ValueConversion(typeof(int), typeof(IEnumerable<int>))]
    public class IntRangeConverter :
        IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var count =
                (value as IConvertible ?? throw new ArgumentException("Must be convertible to Int32!",
                        nameof(value)))
                .ToInt32(culture);
            // Example: value 3 with parameter 5 gives 5, 6, 7. A negative count makes
            // Enumerable.Range throw ArgumentOutOfRangeException.
            var start = parameter is IConvertible convertible
                ? convertible.ToInt32(culture)
                : parameter == null ? 0 : throw new ArgumentException("Must be convertible to Int32!",
                        nameof(parameter));
            return Enumerable.Range(start, count);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty sequence makes First throw InvalidOperationException.
            var range = value as IEnumerable<int> ?? throw new ArgumentException("Must be IEnumerable.");
            var first = range.First();
            // The count is inferred from the endpoints and checked against the element count. For
            // 5, 6, 7 this is 7 - 5 + 1 = 3, which matches, so 3 is returned. For 5, 7 it is 3
            // against 2, which throws. The start is not returned.
            var count = range.Last() - first + 1;
            if (count != range.Count())
                throw new ArgumentException("Does not enumerate over a range of integers.", nameof(value));
            return count;
        }
    }
}

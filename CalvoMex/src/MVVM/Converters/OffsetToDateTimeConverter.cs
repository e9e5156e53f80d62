/*
 * Converts a DateTimeOffset to a DateTime of the kind named by a DateTimeKind parameter, which
 * defaults to Utc. ConvertBack builds a DateTimeOffset from a DateTime. Inputs of the wrong type
 * yield WPF's no-value markers rather than exceptions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CalvoMex.MVVM.Converters
{
    [ValueConversion(typeof(DateTimeOffset), typeof(DateTime), ParameterType = typeof(DateTimeKind))]
    public class OffsetToDateTimeConverter :
        IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTimeOffset dateTime)
            {
                // A parameter that is not a boxed DateTimeKind counts as Utc. Unspecified gives
                // the offset's clock time with the offset dropped.
                switch (parameter as DateTimeKind? ?? DateTimeKind.Utc)
                {
                    case DateTimeKind.Utc: return dateTime.UtcDateTime;
                    case DateTimeKind.Local: return dateTime.LocalDateTime;
                    default: return dateTime.DateTime;
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                var kind = parameter as DateTimeKind? ?? DateTimeKind.Utc;
                // Only an Unspecified DateTime is given the parameter's kind. The DateTimeOffset
                // constructor then uses offset zero for Utc and the local offset otherwise, so an
                // Unspecified parameter is treated as local.
                if (dateTime.Kind == DateTimeKind.Unspecified)
                    dateTime = DateTime.SpecifyKind(dateTime, kind);
                return new DateTimeOffset(dateTime);
            }
            // Binding.DoNothing leaves a value-type source untouched, since null cannot be
            // assigned to it.
            return targetType.IsValueType ? Binding.DoNothing : null;
        }
    }
}

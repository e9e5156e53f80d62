/*
 * Subtracts the parameter from the value as doubles in Convert and adds it back in ConvertBack, so
 * the two invert each other. Example: value 10 with parameter 3 converts to 7, and 7 converts back
 * to 10. A value or parameter that is null or not IConvertible throws ArgumentException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalvoMex.MVVM.Converters
{
    [ValueConversion(typeof(IConvertible), typeof(double), ParameterType = typeof(IConvertible))]
    public class SubtractByConverter :
        IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible convertibleValue))
                throw new ArgumentException("Not convertible to double.", nameof(value));
                
            return convertibleValue.ToDouble(culture) -
                ((parameter as IConvertible ?? throw new ArgumentException("Not convertible to double.", nameof(parameter)))
                .ToDouble(culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible convertibleValue))
                throw new ArgumentException("Not convertible to double.", nameof(value));
                
            return convertibleValue.ToDouble(culture) +
                ((parameter as IConvertible ?? throw new ArgumentException("Not convertible to double.", nameof(parameter)))
                .ToDouble(culture));
        }
    }
}

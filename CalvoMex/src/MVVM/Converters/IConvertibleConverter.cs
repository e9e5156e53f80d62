/*
 * Converts between IConvertible values using System.Convert.ChangeType with the binding's culture.
 * ConvertBack converts to the Type given as the parameter, or to the binding's target type when no
 * parameter is given.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalvoMex.MVVM.Converters
{
    public class IConvertibleConverter :
        IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible convertible))
                throw new ArgumentException($"Must implement {typeof(IConvertible)}.", nameof(value));
            // The parameter must be a Type or null; anything else throws. Convert itself always
            // targets targetType.
            if (!(parameter is Type) && parameter != null)
                throw new ArgumentException($"Must be a {typeof(Type)}.", nameof(parameter));

            return System.Convert.ChangeType(convertible, targetType, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible convertible))
                throw new ArgumentException($"Must implement {typeof(IConvertible)}.", nameof(value));

            // A Type parameter overrides targetType, for example to force int when the binding
            // target is a double.
            var convertTo = (parameter as Type) ?? targetType;
            return System.Convert.ChangeType(convertible, convertTo, culture);
        }
    }
}

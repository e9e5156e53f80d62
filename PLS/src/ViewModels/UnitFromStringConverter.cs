/*
 * A WPF binding converter that shows only the text inside parentheses, such as the unit in a
 * label.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PLS.ViewModels
{
    public class UnitFromStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = (string)value;
            // Uses the first '(' and first ')': "Length (mm)" gives "mm"; text lacking either
            // character is returned unchanged.
            if (str.Contains('(') && str.Contains(')'))
            {
                return str.Substring(
                    str.IndexOf('(') + 1,
                    str.IndexOf(')') - (str.IndexOf('(') + 1)
                );
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

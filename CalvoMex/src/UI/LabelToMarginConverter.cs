/*
 * Turns a Label's rendered height into a margin whose right side is the negative of that height,
 * so the label can overrun its slot by that amount. Only one-way conversion is supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace CalvoMex.UI
{
    public class LabelToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws if the bound value is not a Label.
            Label currentItem = (Label)value;

            double labelHeight = currentItem.ActualHeight;

            return new Thickness(0, 0, -labelHeight, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

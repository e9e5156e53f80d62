/*
 * WPF binding converters that turn a bool into a Visibility, a brush or the opposite bool, for
 * XAML that needs a shown, hidden, coloured or disabled state from a flag. Each Convert casts the
 * bound value straight to bool, so a null source throws NullReferenceException and a non-bool
 * source throws InvalidCastException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace RendaBex.ViewModel
{

    /// <summary>
    /// Used to determine visibility based on true false
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueBool = (bool)value;

            // false gives Collapsed, not Hidden, so the element also gives up its layout space.
            if (!valueBool)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visibility.Visible maps back to true; Hidden, Collapsed or a value that is not
            // a Visibility all give false.
            if (value is Visibility && (Visibility)value == Visibility.Visible)
            {
                return true;
            }
            else
                return false;
        }
    }

    internal class ChkTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueBool = (bool)value;

            // A new brush is made on each call: true gives green text and false gives white.
            if (valueBool == true)
                return new SolidColorBrush(Colors.Green);
            else
                return new SolidColorBrush(Colors.White);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }

    internal class BoolToHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueBool = (bool)value;

            // This is the reverse of BoolToVisibilityConverter: true collapses the element and
            // false shows it.
            if (valueBool == true)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility && (Visibility)value == Visibility.Visible)
            {
                return true;
            }
            else
                return false;
        }
    }



    public class BoolToDisabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueBool = (bool)value;

            // Inverts the flag for IsEnabled-style bindings, so true disables the control and
            // false enables it.
            if (valueBool == true)
                return false;
            else
                return true;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }



}

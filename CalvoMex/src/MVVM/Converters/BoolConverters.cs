/*
 * Two WPF value converters: one negates a bool and treats a missing or null source as false, so it
 * yields true; the other turns any Color into a single space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CalvoMex.MVVM.Converters
{
	public class FlipBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// UnsetValue arrives when a binding has no value yet. Both it and null count as false
			// and give true, while any other non-bool throws on the cast.
			if (value == DependencyProperty.UnsetValue || value == null)
				return true;
			else
				return !(bool)value;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}
	}

	public class ARGBToEmptyConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			Color a = (System.Windows.Media.Color)value;
			return " ";
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}
	}
}

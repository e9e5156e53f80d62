/*
 * Passes a TimeSpan to a binding target either as its total milliseconds or unchanged through
 * Convert.ChangeType, and reverses either form.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalvoMex.MVVM.Converters {
	public class TimeSpanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// ChangeType returns a TimeSpan as it is. Any other input throws, even when the
			// parameter is not TotalMilliseconds.
			var timespan = (TimeSpan)System.Convert.ChangeType(value, typeof(TimeSpan), culture);
			// With "TotalMilliseconds", 1.5 seconds gives 1500, converted to the target type.
			return parameter is "TotalMilliseconds"
				 ? System.Convert.ChangeType(timespan.TotalMilliseconds, targetType, culture)
				 : System.Convert.ChangeType(value, targetType, culture);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return parameter is "TotalMilliseconds"
				 ? System.Convert.ChangeType(TimeSpan.FromMilliseconds(System.Convert.ToDouble(value, culture)), targetType)
				 : System.Convert.ChangeType(value, targetType);
		}
	}
}

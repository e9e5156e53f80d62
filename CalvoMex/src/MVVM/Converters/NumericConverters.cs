/*
 * Arithmetic converters that combine a bound number with a constant passed as the converter
 * parameter, both read as double through IConvertible. SubtractFrom gives parameter minus value,
 * DivideBy gives value over parameter, and DivideFrom gives parameter over value. Each ConvertBack
 * undoes its Convert. A value or parameter that is not IConvertible throws ArgumentException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CalvoMex.MVVM.Converters
{
	[ValueConversion(typeof(IConvertible), typeof(double), ParameterType = typeof(IConvertible))]
	public class SubtractFromConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IConvertible toSubtract = (value as IConvertible) ?? throw new ArgumentException($"Not convertible to double.", nameof(value));
			IConvertible from = (parameter as IConvertible) ?? throw new ArgumentException($"Not convertible to double.", nameof(parameter));

			// With a culture, strings are parsed with that culture's number format. A null culture
			// passes null, which IConvertible treats as the current culture. For example, value 30
			// with parameter 100 gives 70.
			return culture == null ? from.ToDouble(null) - toSubtract.ToDouble(null) : from.ToDouble(culture) - toSubtract.ToDouble(culture);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IConvertible diff = (value as IConvertible) ?? throw new ArgumentException($"Not convertible to double.", nameof(value));
			IConvertible from = (parameter as IConvertible) ?? throw new ArgumentException($"Not convertible to double.", nameof(parameter));

			// This is the same formula as Convert, because p − (p − x) = x: a shown 70 with
			// parameter 100 gives back 30.
			return culture == null ? from.ToDouble(null) - diff.ToDouble(null) : from.ToDouble(culture) - diff.ToDouble(culture);
		}
	}

	[ValueConversion(typeof(IConvertible), typeof(double), ParameterType = typeof(IConvertible))]
	public class DivideByConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is IConvertible dividend))
			{
				throw new ArgumentException($"Not convertible to double.", nameof(value));
			}

			IConvertible divisor = (parameter as IConvertible) ?? throw new ArgumentException($"Not convertible to double.", nameof(parameter));

			// Value 50 with parameter 4 gives 12.5. A zero divisor gives infinity or NaN instead
			// of throwing, as double division does.
			return culture == null ? dividend.ToDouble(null) / divisor.ToDouble(null) : dividend.ToDouble(culture) / divisor.ToDouble(culture);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is IConvertible quotient))
			{
				throw new ArgumentException($"Not convertible to double.", nameof(value));
			}

			IConvertible divisor = (parameter as IConvertible) ?? throw new ArgumentException($"Not convertible to double.", nameof(parameter));

			// Multiplying undoes the division, so 12.5 with parameter 4 gives back 50.
			return culture == null ? quotient.ToDouble(null) * divisor.ToDouble(null) : quotient.ToDouble(culture) * divisor.ToDouble(culture);
		}
	}

	[ValueConversion(typeof(IConvertible), typeof(double), ParameterType = typeof(IConvertible))]
	public class DivideFromConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IConvertible divisor = (value as IConvertible) ?? throw new ArgumentException("Not convertible to double.", nameof(value));
			IConvertible dividend = (parameter as IConvertible) ?? throw new ArgumentException("Not convertible to double.", nameof(parameter));

			// Value 4 with parameter 100 gives 25, and a value of 0 gives infinity.
			return culture == null ? dividend.ToDouble(null) / divisor.ToDouble(null) : dividend.ToDouble(culture) / divisor.ToDouble(culture);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IConvertible divisor = (value as IConvertible) ?? throw new ArgumentException("Not convertible to double.", nameof(value));
			IConvertible dividend = (parameter as IConvertible) ?? throw new ArgumentException("Not convertible to double.", nameof(parameter));

			// This is also parameter over value, because p / (p / x) = x: 25 with parameter 100
			// gives back 4.
			return culture == null ? dividend.ToDouble(null) / divisor.ToDouble(null) : dividend.ToDouble(culture) / divisor.ToDouble(culture);
		}
	}
}

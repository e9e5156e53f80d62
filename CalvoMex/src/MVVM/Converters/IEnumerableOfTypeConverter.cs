/*
 * Sequence converters for bindings. One filters a collection down to the items of one type by
 * calling Enumerable.OfType through reflection. The other reports whether several bound
 * collections hold equal items in the same order. Neither supports converting back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace CalvoMex.MVVM.Converters
{
	[ValueConversion(typeof(IEnumerable), typeof(IEnumerable<>), ParameterType = typeof(Type))]
	public class IEnumerableOfTypeConverter : IValueConverter
	{
		private static System.Reflection.MethodInfo OfType { get; } = typeof(Enumerable).GetMethod(nameof(Enumerable.OfType), BindingFlags.Public | BindingFlags.Static);

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is null) return null;

			var enumerable = (value as IEnumerable) ?? throw new ArgumentException($"Not an {nameof(IEnumerable)}.", nameof(value));
			// The element type comes from the target type when that is exactly IEnumerable<T>, so
			// IEnumerable<string> gives string. Otherwise the parameter must be a Type, or
			// ArgumentException is thrown.
			var elementType = (targetType.IsConstructedGenericType && targetType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
				? targetType.GenericTypeArguments[0]
				: (parameter as Type) ?? throw new ArgumentException($"Not a {nameof(Type)} nor is {nameof(targetType)} a constructed {typeof(IEnumerable<>)}.");

			// OfType is deferred, so the filtering runs each time the binding target enumerates
			// the result.
			return OfType.MakeGenericMethod(new[] { elementType }).Invoke(null, new object[] { enumerable });
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	[ValueConversion(typeof(IEnumerable), typeof(bool))]
	public class AreSequenceEqualConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Length == 0) throw new ArgumentOutOfRangeException(nameof(values), "Must have at least one value.");
			// UnsetValue from any of the bindings means the data is not ready, so the answer is
			// false instead of an exception.
			if (values.Any(o => ReferenceEquals(o, DependencyProperty.UnsetValue))) return false;

			var equal = true;
			var first = (values[0] as IEnumerable) ?? throw new ArgumentException(nameof(values), $"Values must be {nameof(IEnumerable)}.");
			// Every value, the first included, is compared item by item with the first using
			// default equality. A later value that is not IEnumerable makes Cast throw
			// InvalidCastException.
			foreach (var enumerable in values.Cast<IEnumerable>())
				equal &= enumerable.Cast<object>().SequenceEqual(first.Cast<object>());

			return equal;
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

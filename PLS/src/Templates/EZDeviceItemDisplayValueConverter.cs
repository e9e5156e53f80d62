/*
 * Builds a device reading's display text from three bound values: an EzUnits unit, a DeviceType
 * and the raw value. It looks up the unit's symbol and unit of measurement, converts legacy
 * pressure and speed readings into that unit, and formats the number with two decimals and the
 * symbol. Any other input shape gives an empty string.
 */
using CalvoMex.EZAnything.Data;
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using static System.Int32;
using CalvoMex.EZAnything.Utils;
using CalvoMex.Units;

namespace PLS.Templates
{
   public class EZDeviceItemDisplayValueConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values != null && values.Count() == 3 && values[0].GetType()== typeof(EzUnits) && values[1].GetType() == typeof(DeviceType))
			{
				string unitSymbol = string.Empty;
				EzUnits unit = (EzUnits)values[0];
				DeviceType deviceType = (DeviceType)values[1];

				unitSymbol = CalvoMex.EZAnything.Utils.Utility.GetUnitAbbreviation(unit, deviceType);
				var unitUsed = CalvoMex.EZAnything.Utils.Utility.GetUnitOfMeasurementFromEZUnit(unit, deviceType);

				// The third value is parsed from its text. If it does not parse, value is 0.
				double.TryParse(values[2].ToString(), out double value);

				// For legacy pressure devices only, the parameter "Three" replaces the looked-up
				// symbol with "ms". The value still goes through the pressure conversion below.
				if(parameter !=null && parameter.ToString() == "Three" && deviceType ==DeviceType.Pressure_Legacy)
				{
					unitSymbol = "ms";
				}

				if (deviceType == DeviceType.Pressure_Legacy)
				{
					value = CalvoMex.EZAnything.Utils.Converter.ConvertPressureUnits(value, unitUsed);
				}
				else if (deviceType == DeviceType.Speed_Legacy)
				{
					value = Converter.ConvertLinearSpeedUnits(value, unitUsed);
				}
				
				// n2 formats with the current culture, not the culture argument. Under en-US,
				// 1234.567 becomes "1,234.57", then a space and the symbol.
				return String.Format("{0:n2} {1}", value, unitSymbol);
			}
			return String.Empty;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return default;
		}
	}
}

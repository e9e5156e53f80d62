using CalvoMex.EZAnything.Data;
using CalvoMex.Units;

namespace CalvoMex.EZAnything.Utils
{
    /// <summary>
    /// The units behind a device's unit slots (EzUnits): a legacy pressure device reports in
    /// millibar, pascal, mmHg, mmH2O or psi, a legacy speed device in m/s, mm/s, cm/s, in/s or
    /// ft/s, in that slot order. Other devices report raw values.
    /// </summary>
    public static class Utility
    {
        private static readonly UnitsOfMeasurement_Legacy[] PressureSlots =
        {
            UnitsOfMeasurement_Legacy.MBAR, UnitsOfMeasurement_Legacy.PA, UnitsOfMeasurement_Legacy.MILLIMETER_MERCURY,
            UnitsOfMeasurement_Legacy.MILLIMETER_WATER_COLUMN, UnitsOfMeasurement_Legacy.POUNDS_PER_SQUARE_INCH,
        };

        private static readonly UnitsOfMeasurement_Legacy[] SpeedSlots =
        {
            UnitsOfMeasurement_Legacy.METERS_PER_SECOND, UnitsOfMeasurement_Legacy.MILLIMETERS_PER_SECOND, UnitsOfMeasurement_Legacy.CENTIMETERsec,
            UnitsOfMeasurement_Legacy.INCHsec, UnitsOfMeasurement_Legacy.FEET_PER_SECOND,
        };

        public static UnitsOfMeasurement_Legacy GetUnitOfMeasurementFromEZUnit(EzUnits unit, DeviceType deviceType)
        {
            var slots = deviceType == DeviceType.Pressure_Legacy ? PressureSlots : deviceType == DeviceType.Speed_Legacy ? SpeedSlots : null;
            return slots != null && (int)unit < slots.Length ? slots[(int)unit] : UnitsOfMeasurement_Legacy.Raw;
        }

        public static string GetUnitAbbreviation(EzUnits unit, DeviceType deviceType)
        {
            switch (GetUnitOfMeasurementFromEZUnit(unit, deviceType))
            {
                case UnitsOfMeasurement_Legacy.MBAR: return "mbar";
                case UnitsOfMeasurement_Legacy.PA: return "Pa";
                case UnitsOfMeasurement_Legacy.MILLIMETER_MERCURY: return "mmHg";
                case UnitsOfMeasurement_Legacy.MILLIMETER_WATER_COLUMN: return "mmH2O";
                case UnitsOfMeasurement_Legacy.POUNDS_PER_SQUARE_INCH: return "psi";
                case UnitsOfMeasurement_Legacy.METERS_PER_SECOND: return "m/s";
                case UnitsOfMeasurement_Legacy.MILLIMETERS_PER_SECOND: return "mm/s";
                case UnitsOfMeasurement_Legacy.CENTIMETERsec: return "cm/s";
                case UnitsOfMeasurement_Legacy.INCHsec: return "in/s";
                case UnitsOfMeasurement_Legacy.FEET_PER_SECOND: return "ft/s";
                default: return "";
            }
        }
    }
}

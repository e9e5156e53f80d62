using System;
using System.Collections.Generic;
using CalvoMex.EZAnything.Data;

namespace CalvoMex.EZAnything.Utils
{
    /// <summary>
    /// Time and unit conversions. Values are kept in base units: degrees per second for angular
    /// speed, metres per second for linear speed, millimetres, newtons and millibars; the
    /// Convert*Units methods turn a base value into the given unit, the *ToBase methods back.
    /// A unit of another kind leaves the value as it is.
    /// </summary>
    public static class Converter
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The date-time text of a measurement's CreatedDate; DateTime.Parse reads it back.
        /// </summary>
        public const string PLSdatePattern = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// The text as a whole number, or null when it holds none.
        /// </summary>
        public static int? ToInt(this string text) => int.TryParse(text, out var value) ? value : (int?)null;

        /// <summary>
        /// Seconds since 1970-01-01 as a UTC DateTime.
        /// </summary>
        public static DateTime ConvertUnixToDateTime(this double unixTime) => UnixEpoch.AddSeconds(unixTime);

        /// <summary>
        /// The date's seconds since 1970-01-01, read as it is given (no time zone conversion), so
        /// that ConvertUnixToDateTime gives the same clock time back.
        /// </summary>
        public static double ConvertDateTimeToUnix(DateTime date) => date.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

        /// <summary>
        /// A door mode as written in a model sheet ("Speed", "Energy", ...), in any case; Speed
        /// when the text names no mode.
        /// </summary>
        public static DoorMode StringToDoorModeConverter(string mode) =>
            Enum.TryParse(mode?.Trim(), true, out DoorMode result) ? result : DoorMode.Speed;

        private static readonly Dictionary<UnitsOfMeasurement_Legacy, double> LinearSpeed = new Dictionary<UnitsOfMeasurement_Legacy, double>
        {
            { UnitsOfMeasurement_Legacy.METERS_PER_SECOND, 1 },
            { UnitsOfMeasurement_Legacy.MILLIMETERS_PER_SECOND, 1000 },
            { UnitsOfMeasurement_Legacy.CENTIMETERsec, 100 },
            { UnitsOfMeasurement_Legacy.INCHsec, 1 / 0.0254 },
            { UnitsOfMeasurement_Legacy.FEET_PER_SECOND, 1 / 0.3048 },
        };

        private static readonly Dictionary<UnitsOfMeasurement_Legacy, double> AngularSpeed = new Dictionary<UnitsOfMeasurement_Legacy, double>
        {
            { UnitsOfMeasurement_Legacy.DEGREES_PER_SECOND, 1 },
            { UnitsOfMeasurement_Legacy.MILLIDEGREES_PER_SECOND, 1000 },
            { UnitsOfMeasurement_Legacy.RPM, 1 / 6.0 },
        };

        private static readonly Dictionary<UnitsOfMeasurement_Legacy, double> Displacement = new Dictionary<UnitsOfMeasurement_Legacy, double>
        {
            { UnitsOfMeasurement_Legacy.MILLIMETER, 1 },
            { UnitsOfMeasurement_Legacy.METER, 0.001 },
            { UnitsOfMeasurement_Legacy.IN, 1 / 25.4 },
            { UnitsOfMeasurement_Legacy.inches_1Dec, 1 / 25.4 },
            { UnitsOfMeasurement_Legacy.inches_2Dec, 1 / 25.4 },
            { UnitsOfMeasurement_Legacy.FEET, 1 / 304.8 },
        };

        private static readonly Dictionary<UnitsOfMeasurement_Legacy, double> Force = new Dictionary<UnitsOfMeasurement_Legacy, double>
        {
            { UnitsOfMeasurement_Legacy.NEWTON, 1 },
            { UnitsOfMeasurement_Legacy.KILOGRAMS_FORCE, 1 / 9.80665 },
            { UnitsOfMeasurement_Legacy.POUNDS_FORCE, 1 / 4.4482216152605 },
            { UnitsOfMeasurement_Legacy.OUNCE_FORCE, 1 / 0.27801385095378 },
        };

        private static readonly Dictionary<UnitsOfMeasurement_Legacy, double> Pressure = new Dictionary<UnitsOfMeasurement_Legacy, double>
        {
            { UnitsOfMeasurement_Legacy.MBAR, 1 },
            { UnitsOfMeasurement_Legacy.PA, 100 },
            { UnitsOfMeasurement_Legacy.MILLIMETER_MERCURY, 0.750061683 },
            { UnitsOfMeasurement_Legacy.MILLIMETER_WATER_COLUMN, 10.1971621 },
            { UnitsOfMeasurement_Legacy.POUNDS_PER_SQUARE_INCH, 0.0145037738 },
        };

        private static double To(Dictionary<UnitsOfMeasurement_Legacy, double> table, double value, UnitsOfMeasurement_Legacy unit) =>
            table.TryGetValue(unit, out var factor) ? value * factor : value;

        private static double FromUnit(Dictionary<UnitsOfMeasurement_Legacy, double> table, double value, UnitsOfMeasurement_Legacy unit) =>
            table.TryGetValue(unit, out var factor) ? value / factor : value;

        public static double ConvertLinearSpeedUnits(double value, UnitsOfMeasurement_Legacy unit) => To(LinearSpeed, value, unit);

        public static double ConvertLinearSpeedUnitsToBase(double value, UnitsOfMeasurement_Legacy unit) => FromUnit(LinearSpeed, value, unit);

        /// <summary>
        /// An angular speed in another angular unit, or as the speed of a point at the radius
        /// (in metres) in a linear unit.
        /// </summary>
        public static double ConvertAngularSpeedUnits(double value, UnitsOfMeasurement_Legacy unit, double radius) =>
            LinearSpeed.ContainsKey(unit) ? ConvertLinearSpeedUnits(value * Math.PI / 180 * radius, unit) : To(AngularSpeed, value, unit);

        public static double ConvertAngularSpeedUnitsToBase(double value, UnitsOfMeasurement_Legacy unit, double radius) =>
            LinearSpeed.ContainsKey(unit) ? ConvertLinearSpeedUnitsToBase(value, unit) / radius * 180 / Math.PI : FromUnit(AngularSpeed, value, unit);

        public static double ConvertDisplacementUnits(double value, UnitsOfMeasurement_Legacy unit) => To(Displacement, value, unit);

        public static double ConvertDisplacementUnitsToBase(double value, UnitsOfMeasurement_Legacy unit) => FromUnit(Displacement, value, unit);

        public static double ConvertForceUnits(double value, UnitsOfMeasurement_Legacy unit) => To(Force, value, unit);

        public static double ConvertForceUnitsToBase(double value, UnitsOfMeasurement_Legacy unit) => FromUnit(Force, value, unit);

        public static double ConvertPressureUnits(double value, UnitsOfMeasurement_Legacy unit) => To(Pressure, value, unit);
    }
}

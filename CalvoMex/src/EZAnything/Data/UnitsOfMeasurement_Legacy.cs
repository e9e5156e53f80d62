namespace CalvoMex.EZAnything.Data
{
    /// <summary>
    /// Display and conversion units. Names that spell the same unit (MILLIMETERsec, mmps and
    /// MILLIMETERS_PER_SECOND; MM, Millimeters and MILLIMETER; ...) are one value. The units that
    /// the wizard offers keep the numbers it writes into Settings.data (SpeedUnits, EnergyUnits,
    /// ForceUnits): mm/s 1, m/s 2, feet/s 3, deg/s 4, J 8, N 9, lbs 10, kg 11.
    /// </summary>
    public enum UnitsOfMeasurement_Legacy
    {
        Raw,

        MILLIMETERS_PER_SECOND = 1,
        MILLIMETERsec = MILLIMETERS_PER_SECOND,
        mmps = MILLIMETERS_PER_SECOND,
        METERS_PER_SECOND = 2,
        METERsec = METERS_PER_SECOND,
        FEET_PER_SECOND = 3,
        FOOTsec = FEET_PER_SECOND,
        DEGREES_PER_SECOND = 4,
        DEG_S = DEGREES_PER_SECOND,
        JOULE = 8,
        NEWTON = 9,
        POUNDS_FORCE = 10,
        KILOGRAMS_FORCE = 11,
        KILOGRAM_FORCE = KILOGRAMS_FORCE,

        Metric = 20,
        Custom,
        SpeedShim,
        CENTIMETERsec,
        INCHsec,
        inps = INCHsec,
        MILLIDEGREES_PER_SECOND,
        RPM,
        DEGREES,

        MILLIMETER,
        MM = MILLIMETER,
        Millimeters = MILLIMETER,
        METER,
        IN,
        Inches = IN,
        inches = IN,
        inches_1Dec,
        inches_2Dec,
        FEET,

        OUNCE_FORCE,
        TQ,

        MBAR,
        PA,
        MILLIMETER_MERCURY,
        MILLIMETER_WATER_COLUMN,
        POUNDS_PER_SQUARE_INCH,

        MILLIG,
        G,
        MILLIVOLT,
        VOLT,
    }
}
